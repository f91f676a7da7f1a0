// The "Game" and "Tutorial" scenes and the prefabs of play. The scenes hold what the scripts look up by tag
// or name and no script creates: the building (floors tagged "Floor", named by their number, each with a
// "Rope" and the windows tagged "Window" with their parts), GameRoot/EnemyManager/FallingEnemy, the HUD
// tagged "GameUI" with its "Pause" button, the death screen and the results panel, the effect hosts and the
// camera. The prefabs are those the data names (enemies, items, heroes) and those the play instantiates.
// World units: the screen spans z -4..4 and x -1.6..1.6; a floor is 1 high; the hero climbs in the columns
// x = -/+ X_Indent (0.75), where the windows are.
using System.Collections.Generic;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The size of a thing that falls or lies in a window: one column wide, so the hero in the other column misses it.</summary>
        static readonly Vector3 ThingSize = new Vector3(0.3f, 1f, 0.3f);

        /// <summary>The hero's columns (X_Indent of JsonData/Players), where the windows are.</summary>
        const float Column = 0.75f;

        static readonly Vector3 HeroSize = new Vector3(0.4f, 1f, 0.4f);

        /// <summary>A rope, a TruckMan or a Scosser spans the wall: the hero touches it in either column.</summary>
        static readonly Vector3 WallWideSize = new Vector3(3.2f, 1f, 0.05f);

        static partial void RegisterGame()
        {
            RegisterPlayPrefabs();
            SceneManager.RegisterScene("Game", () =>
            {
                // first: GameUI hides the menu in its Awake, before the effect hosts below choose their instance
                BuildGameUI();
                Building(8, true);
                GameRoot();
                Make("PlayerManager", null, typeof(PlayerManager));
                Make("BuildingController", null, typeof(ToTheTop.BuildingController));
                Make("Weather", null, typeof(WheaherManager));
                Make("Clouds", null, typeof(CloudManager));
                for (int i = 0; i < 2; i++)
                {
                    // where the birds start: left of the screen
                    GameObject birds = Make("HorisontalEnemy" + i, null);
                    birds.tag = "HorisontalEnemy";
                    birds.transform.position = new Vector3(-2f, 0f, 2f - 2f * i);
                }
                EffectHosts();

                GameObject gameOver = BuildGameOver();
                DeadUI deadUI = Window("DeadUI", null, true, typeof(DeadUI)).GetComponent<DeadUI>();
                deadUI.canvas = deadUI.GetComponent<Canvas>();
                deadUI.canvas.enabled = false;
                deadUI.reviveButton = Make("Revive", deadUI.transform, typeof(Button));
                UnityEventTools.AddPersistentListener(deadUI.reviveButton.GetComponent<Button>().onClick, deadUI.Revive);
                deadUI.reviveButton.SetActive(false);
                deadUI.resultPanel = gameOver;

                NeedPassTutorial needPass = Make("NeedPassTutorial", null, typeof(NeedPassTutorial)).GetComponent<NeedPassTutorial>();
                needPass.window = Window("NeedPassTutorialWindow", needPass.transform, false);
                HowToPlay();
            });
        }

        static partial void RegisterTutorial()
        {
            SceneManager.RegisterScene("Tutorial", () =>
            {
                // first: Tutorial hides the menu in its Awake
                Tutorial tutorial = Make("Tutorial", null, typeof(Tutorial)).GetComponent<Tutorial>();
                tutorial.ProgressBar = Make("ProgressBar", tutorial.transform, typeof(SpriteRenderer));
                tutorial.text = Make("Text", tutorial.transform, typeof(Text)).GetComponent<Text>();
                tutorial.RedLine = Make("RedLine", null, typeof(RedLine));
                tutorial.RedLine.transform.position = new Vector3(0f, 0f, 1f);
                Collide(tutorial.RedLine, WallWideSize);
                tutorial.RedLine.SetActive(false);
                tutorial.PauseWindow = PauseWindow(tutorial.transform);
                Make("Hand", tutorial.transform, typeof(TutorialHand));

                Building(7, false);
                GameRoot();
                Make("PlayerManager", null, typeof(PlayerManager));
                Make("Weather", null, typeof(WheaherManager));
                EffectHosts();

                TutorialRightPanelControl right = Window("RightPanel", null, true, typeof(TutorialRightPanelControl)).GetComponent<TutorialRightPanelControl>();
                right.Money = Make("Money", right.transform, typeof(Text)).GetComponent<Text>();
                right.Money.gameObject.tag = "topPanelMoney";
                right.Blood = Make("Blood", right.transform, typeof(Text)).GetComponent<Text>();
                right.Blood.gameObject.tag = "topPanelBlood";
                TutorialLeftPanelControl left = Make("LeftPanel", null, typeof(TutorialLeftPanelControl)).GetComponent<TutorialLeftPanelControl>();
                left.katana = Make("Katana", Make("KatanaIcon", left.transform).transform, typeof(Text)).GetComponent<Text>();
                left.helmet = Make("Helmet", Make("HelmetIcon", left.transform).transform, typeof(Text)).GetComponent<Text>();

                PopupOkWindow popup = Make("PopupOkWindow", null, typeof(OpenableWindow), typeof(PopupOkWindow)).GetComponent<PopupOkWindow>();
                popup.itsOpenable = popup.GetComponent<OpenableWindow>();
                popup.itsPanel = Window("PopupOk", popup.transform, false);
                popup.okButton = Make("Ok", popup.itsPanel.transform, typeof(Button)).GetComponent<Button>();

                DeadUI deadUI = Window("DeadUI", null, true, typeof(DeadUI)).GetComponent<DeadUI>();
                deadUI.canvas = deadUI.GetComponent<Canvas>();
                deadUI.canvas.enabled = false;
                HowToPlay();
            });
        }

        // ---- the scenes' parts -----------------------------------------------------------------------

        /// <summary>The floors 0..count-1, one above the other from the bottom of the screen (z = -4).</summary>
        static void Building(int count, bool ropes)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject floor = Make(i.ToString(), null);
                floor.tag = "Floor";
                floor.transform.position = new Vector3(0f, 0f, i - 4f);
                if (ropes)
                {
                    Collide(Make("Rope", floor.transform), WallWideSize);
                }
                Window("LeftWindow", floor.transform, -1);
                Window("RightWindow", floor.transform, 1);
            }
        }

        /// <summary>A window with the parts the scripts switch: the enemy/item holder, the interiors and the
        /// opened and closed frames (paths of JsonData/WindowItems).</summary>
        static void Window(string name, Transform floor, int side)
        {
            GameObject window = Make(name, floor);
            window.tag = "Window";
            window.transform.localPosition = new Vector3(side * Column, 0f, 0.5f);
            Make("Enemy", window.transform);
            Make("Interior", window.transform, typeof(SpriteRenderer));
            Make("InteriorChunk", window.transform, typeof(SpriteRenderer));
            Make("Opened", window.transform, typeof(SpriteRenderer));
            Transform planks = Make("Planks", Make("Closed", window.transform, typeof(SpriteRenderer)).transform).transform;
            Make("Plank1", planks, typeof(SpriteRenderer));
            Make("Plank2", planks, typeof(SpriteRenderer));
        }

        /// <summary>GameRoot/EnemyManager/FallingEnemy: where falling things live (the tutorial's enemies, alien blood).</summary>
        static void GameRoot()
        {
            GameObject manager = Make("EnemyManager", Make("GameRoot", null).transform);
            manager.AddComponent<EnemyManager>().fallingEnemy = Make("FallingEnemy", manager.transform).transform;
        }

        static void EffectHosts()
        {
            Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            Make("Effects", null, typeof(Thrower), typeof(TextThrower), typeof(Pulsation), typeof(SmoothMoveEffects),
                typeof(SmoothTransparencyChangeEffects), typeof(TextScroller), typeof(ActionOnContact), typeof(FlashManager));
            LoadingWindow loading = Window("LoadingWindow", null, true, typeof(LoadingWindow)).GetComponent<LoadingWindow>();
            loading.myCanvas = loading.GetComponent<Canvas>();
            loading.myCanvas.enabled = false;
        }

        static void HowToPlay()
        {
            HowToPlayWindow howToPlay = Make("HowToPlayWindow", null, typeof(HowToPlayWindow)).GetComponent<HowToPlayWindow>();
            howToPlay.window = Window("HowToPlay", howToPlay.transform, false);
        }

        /// <summary>The HUD: floor, score, money, katana/helmet/energy counters, the "Pause" button and its window.</summary>
        static void BuildGameUI()
        {
            GameUI gameUI = Window("GameUI", null, true, typeof(GameUI)).GetComponent<GameUI>();
            gameUI.tag = "GameUI";
            UnityEventTools.AddPersistentListener(Make("Pause", gameUI.transform, typeof(Button)).GetComponent<Button>().onClick, gameUI.OnPause);
            // the stars and the blood fly to it (Thrower), the coins to the MoneyFinishEffect
            Make("Image", gameUI.transform, typeof(Image));
            Make("MoneyFinishEffect", gameUI.transform, typeof(Image)).tag = "MoneyFinishEffect";
            gameUI.PauseWindow = PauseWindow(gameUI.transform);
            // the timers of the bonus modes: an icon with its slider each
            BonusEffectDisplaying bonuses = Make("Bonuses", gameUI.transform, typeof(BonusEffectDisplaying)).GetComponent<BonusEffectDisplaying>();
            GameObject Icon(string name) => Make("Slider", Make(name, bonuses.transform).transform, typeof(Slider)).transform.parent.gameObject;
            bonuses.WarmIconGO = Icon("Warm");
            bonuses.EnergyIconGO = Icon("Energy");
            bonuses.MeatGrinderIconGO = Icon("MeatGrinder");
            bonuses.MoneyFlowIconGO = Icon("MoneyFlow");
            bonuses.ShieldIconGO = Icon("Shield");
        }

        static GameObject PauseWindow(Transform parent)
        {
            return Window("PauseWindow", parent, false, typeof(OpenableWindow));
        }

        /// <summary>The results panel: inactive until the death screen hands on to it (GameOver.Start then runs).</summary>
        static GameObject BuildGameOver()
        {
            GameObject panel = Window("GameOver", null, true, typeof(GameOver), typeof(GameOverChallengesControl));
            GameOver gameOver = panel.GetComponent<GameOver>();
            gameOver.AchievementImages = Enumerable.Range(0, 3).Select(i => Make("Achievement" + i, panel.transform, typeof(Image)).GetComponent<Image>()).ToArray();
            gameOver.StampFloor = Make("StampFloor", panel.transform, typeof(Image));
            gameOver.StampFloor.SetActive(false);
            gameOver.StampScore = Make("StampScore", panel.transform, typeof(Image));
            gameOver.StampScore.SetActive(false);

            GameOverChallengesControl challenges = panel.GetComponent<GameOverChallengesControl>();
            challenges.challengeSliders = new Slider[3];
            challenges.challengesTexts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                challenges.challengeSliders[i] = Make("Challenge" + i, panel.transform, typeof(Slider)).GetComponent<Slider>();
                challenges.challengeSliders[i].fillRect = (RectTransform)Make("Fill", challenges.challengeSliders[i].transform, typeof(Image)).transform;
                challenges.challengesTexts[i] = Make("Text", challenges.challengeSliders[i].transform, typeof(Text)).GetComponent<Text>();
            }
            Make("LevelBar", panel.transform, typeof(LevelBarControl));
            BuildLevelReward(panel);
            panel.SetActive(false);
            return panel;
        }

        // ---- prefabs -------------------------------------------------------------------------------

        static void RegisterPlayPrefabs()
        {
            foreach (JsonClasses.PlayerParams hero in Data<JsonClasses.Players>("Players").PlayersList)
            {
                string id = hero.ID;
                Resources.RegisterPrefab(hero.Prefab, () => Hero(id));
            }
            foreach (JsonClasses.EnemyParam enemy in Data<JsonClasses.Enemys>("WindowEnemys").enemysList.Concat(Data<JsonClasses.Enemys>("BonusesEnemy").enemysList))
            {
                JsonClasses.EnemyParam e = enemy;
                if (string.IsNullOrEmpty(e.Spawn))
                {
                    Resources.RegisterPrefab(e.PrefabPath, () => EnemyPrefab(e));
                    continue;
                }
                // a launcher at each end, and what it launches
                Resources.RegisterPrefab(e.PrefabPath, () => Make(System.IO.Path.GetFileName(e.PrefabPath), null, typeof(SpawnObject)));
                Resources.RegisterPrefab(e.PrefabPath1, () => Make(System.IO.Path.GetFileName(e.PrefabPath1), null, typeof(SpawnObject)));
                Resources.RegisterPrefab(e.Spawn, () => EnemyPrefab(e));
            }
            foreach (JsonClasses.ItemParams item in Data<JsonClasses.Items>("WindowedItems").itemsList)
            {
                IEnumerable<string> paths = (item.possibilities ?? new JsonClasses.Possibilities[0]).Select(p => p.PrefabPath).Append(item.PrefabPath);
                foreach (string path in paths.Where(p => p != null))
                {
                    string p = path;
                    Resources.RegisterPrefab(p, () => ItemPrefab(System.IO.Path.GetFileName(p)));
                }
            }
            Resources.RegisterPrefab("Prefabs/Items/AlienBlood", () => ItemPrefab("AlienBlood"));

            // TruckMan gives the katana, Scosser the helmet: the hero touches "TruckMan" (a child) or "Scosser" (the root)
            Resources.RegisterPrefab("Prefabs/TruckMan/Truckman1", () =>
            {
                GameObject truckman = Make("Truckman1", null);
                Collide(Make("TruckMan", truckman.transform), WallWideSize);
                return truckman;
            });
            Resources.RegisterPrefab("Prefabs/TruckMan/Truckman2", () => Make("Truckman2", null, typeof(SpriteRenderer)));
            Resources.RegisterPrefab("Prefabs/Scosser/Scosser1", () => Collide(Make("Scosser1", null, typeof(SpriteRenderer)), WallWideSize));
            Resources.RegisterPrefab("Prefabs/Scosser/Scosser2", () => Make("Scosser2", null, typeof(SpriteRenderer), typeof(BrokenScosser)));
            Resources.RegisterPrefab("Prefabs/Floor/KVVG", () => Make("KVVG", null, typeof(SpriteRenderer)));
            Resources.RegisterPrefab("Prefabs/Blood/Footprint/Footprint", () => Make("Footprint", null, typeof(SpriteRenderer), typeof(BloodFootprint)));
            Resources.RegisterPrefab("Prefabs/Weather/Cloud", () => Make("Cloud", null, typeof(SpriteRenderer), typeof(Cloud)));
            Resources.RegisterPrefab("Prefabs/Tutorial/ArrowLeft", () => Make("ArrowLeft", null, typeof(SpriteRenderer)));
            Resources.RegisterPrefab("Prefabs/Tutorial/ArrowRight", () => Make("ArrowRight", null, typeof(SpriteRenderer)));

            // what flies to the HUD's counters
            foreach (string star in new[] { "Star1", "Star10", "Star50", "Star100", "Blood" })
            {
                string s = star;
                Resources.RegisterPrefab("Prefabs/Effects/FlyEffects/" + s, () => Make(s, null, typeof(Image), typeof(RollAround)));
            }
            foreach (string coin in new[] { "CoinEffectGold", "CoinEffectSilver", "CoinEffectBronze" })
            {
                string c = coin;
                Resources.RegisterPrefab("Prefabs/Effects/CoinEffects/" + c, () => Make(c, null, typeof(Image), typeof(Animator), typeof(RollAround)));
            }
            Resources.RegisterPrefab("Prefabs/Effects/FlyEffects/FlyingText", () =>
            {
                FlyingText text = Make("FlyingText", null, typeof(FlyingText)).GetComponent<FlyingText>();
                text.text = text.gameObject.AddComponent<Text>();
                return text.gameObject;
            });
            Resources.RegisterPrefab("Prefabs/Effects/Flashes/Flash", () => Make("Flash", null, typeof(SpriteRenderer), typeof(Flash)));
            Resources.RegisterPrefab("Prefabs/Effects/AchievementsEffect", () => Make("AchievementsEffect", null, typeof(Image), typeof(AchievementEffect)));
            Resources.RegisterPrefab("Prefabs/Effects/EnergyEffect", () =>
            {
                EnergyEffect energy = Make("EnergyEffect", null, typeof(Image), typeof(EnergyEffect)).GetComponent<EnergyEffect>();
                energy.itsImage = energy.GetComponent<Image>();
                return energy.gameObject;
            });
        }

        /// <summary>A hero: named "Player" by PlayerManager, tagged "Player"; its own box meets ropes, enemies and items;
        /// the meat grinder's "Guard" shows in god mode.</summary>
        static GameObject Hero(string id)
        {
            GameObject hero = id == "Climber"
                ? Make(id, null, typeof(Player), typeof(ClimberAnimationControl), typeof(BloodFootprintManager))
                : Make(id, null, typeof(Player), typeof(BloodFootprintManager));
            hero.tag = "Player";
            hero.transform.position = new Vector3(Column, 0f, -2.5f);
            Player player = hero.GetComponent<Player>();
            player.boxCollider = Collide(hero, HeroSize, false);
            player.spriteRenderer = Make("Sprite", hero.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            player.shadowRenderer = Make("Shadow", hero.transform, typeof(SpriteRenderer), typeof(Shadow)).GetComponent<SpriteRenderer>();
            player.guard = Make("Guard", hero.transform, typeof(SpriteRenderer));
            player.guardSr = player.guard.GetComponent<SpriteRenderer>();
            Collide(player.guard, new Vector3(0.8f, 1f, 1f));
            if (id == "Climber")
            {
                // the worn sword's and helmet's skill effects (each removes itself when its skill is not worn)
                foreach (System.Type effect in new[] { typeof(UrbanKendoEffect), typeof(WhiteShineOnSword), typeof(YorickLightEffect), typeof(GoldShineOnSword),
                    typeof(HelmetLight), typeof(LightSwordEffect), typeof(WhiteLiteOnSawEffect), typeof(HorseshoeController), typeof(CatsEffects), typeof(LawyersEffects),
                    typeof(HellSwordEffect), typeof(FireFromBackEffect), typeof(StarsAroundHelmet), typeof(StarsFromSwordEffect), typeof(Throw3D), typeof(ThrowLight) })
                    Make(effect.Name, hero.transform, effect);
            }
            return hero;
        }

        /// <summary>An enemy: its first child holds the parts that fly apart when it is cut or broken (or the explosion,
        /// or the AC's fan); an AC also gets its fan component.</summary>
        static GameObject EnemyPrefab(JsonClasses.EnemyParam e)
        {
            GameObject enemy = Make(e.ID, null, typeof(Enemy));
            enemy.tag = "Enemy";
            GameObject parts = Make("Parts", enemy.transform, typeof(SpriteRenderer));
            for (int i = 0; i < 2; i++)
            {
                AddForce part = Make("Part" + i, parts.transform, typeof(Rigidbody), typeof(AddForce)).GetComponent<AddForce>();
                part.rb = part.GetComponent<Rigidbody>();
            }
            if (e.Blood != null)
            {
                enemy.AddComponent<AC>();
            }
            else
            {
                parts.SetActive(false);
            }
            Enemy component = enemy.GetComponent<Enemy>();
            component.spriteRenderer = Make("Sprite", enemy.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            component.shadowRenderer = Make("Shadow", enemy.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            // the whale falls over both columns
            Collide(enemy, e.EnemyType == JsonClasses.EnemyParam.ENEMY_TYPE.DOUBLE_DOWN ? WallWideSize : ThingSize);
            return enemy;
        }

        static GameObject ItemPrefab(string name)
        {
            return Collide(Make(name, null, typeof(SpriteRenderer), typeof(Item)), ThingSize);
        }

        // ---- helpers -------------------------------------------------------------------------------

        static T Data<T>(string name)
        {
            return JsonUtility.FromJson<T>(Resources.Load<TextAsset>("JsonData/" + name).text);
        }

        static GameObject Collide(GameObject go, Vector3 size)
        {
            Collide(go, size, true);
            return go;
        }

        static BoxCollider Collide(GameObject go, Vector3 size, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }
    }
}
