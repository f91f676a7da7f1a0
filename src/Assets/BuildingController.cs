/*
 * Generates and scrolls an endless building: Update moves each "Floor" object toward negative z. A
 * floor that drops below the screen minimum is moved to the top, renamed with the next floor
 * number and rebuilt over several frames by the RegenerateFloor coroutine. Rebuilding gives each
 * window an enemy (ActivateEnemy, spaced by floor deltas) or an item (ActivateItem, a weighted
 * roll from GetItemIndex), then opens or closes it, swaps interior sprites and may add planks or
 * KVVG objects. Awake reads every JSON table before it initializes windows and caches enemy
 * prefabs, because both steps index those tables. Enemy spacing lives in shared fields; counters,
 * timers and mode flags live in static GameConstants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JsonClasses;
using UnityEngine;

namespace ToTheTop
{
    /// <summary>
    /// Only the first instance is kept in Instance; a later copy still runs all of Awake, including
    /// re-reading the static windowedItems table, before it destroys its own GameObject.
    /// </summary>
    public class BuildingController : MonoBehaviour
    {
        /// <summary>
        /// Template window used only for baking: GenerateInteriorTextures randomizes its children
        /// through RegenerateInterior(bool) and photographs it with FullCamera and ChunkCamera.
        /// </summary>
        public GameObject regenerateWindow;
        /// <summary>
        /// FullCamera renders into rt_full and ChunkCamera into rt_chunk, once CreateTextures has
        /// assigned those targets.
        /// </summary>
        public Camera FullCamera;
        public Camera ChunkCamera;
        public Camera GameCamera;
        private GameObject go1;
        private GameObject go2;
        /// <summary>
        /// Every object tagged Window at Awake; InitStartFloors parses each one's parent name as an
        /// integer floor number, so those parents must be named with digits.
        /// </summary>
        private GameObject[] windows;
        /// <summary>
        /// Parsed WindowItems table: paths for opened and closed frames, curtains, planks with
        /// per-floor plank chances, lamps, room items and left/center/right interior sets.
        /// </summary>
        private WindowItems wndowItems;
        /// <summary>
        /// Floor ranges with minimum and maximum gaps between enemies, read by GetFloorDelta.
        /// </summary>
        private EnemyFloors enemyFloors;
        /// <summary>
        /// Floor of the last placed enemy; 0 means none yet, which disables both spacing checks in
        /// ActivateEnemy.
        /// </summary>
        private int previousEnemyFloor;
        /// <summary>
        /// Earliest floor allowed for the next enemy; 0 means not rolled yet, and ActivateEnemy
        /// then rolls it from previousEnemyFloor.
        /// </summary>
        private int nextEnemyFloor;
        protected int _floorDeltaMin;
        /// <summary>
        /// While heat mode is on, both bounds report 2 whatever GetFloorDelta stored, so heat
        /// enemies use a fixed gap; the backing fields keep the table values for when heat ends.
        /// </summary>
        private int floorDeltaMin {
            get
            {
                if (GameConstants.isHeat)
                    return 2;
                return _floorDeltaMin;
            }
            set {_floorDeltaMin = value;}
        }
        /// <summary>
        /// Loaded in Awake; RegenerateFloor instantiates it under the Closed child of each closed
        /// window when GameConstants.isKVVG is set, and DestroyKVVG removes it on the next rebuild.
        /// </summary>
        protected GameObject KVVGStandard = null;
        protected int _floorDeltaMax;
        private int floorDeltaMax
        {
            get
            {
                if (GameConstants.isHeat)
                    return 2;
                return _floorDeltaMax;
            }
            set {_floorDeltaMax = value;}
        }
        /// <summary>
        /// Most recent enemy chosen by ActivateEnemy. It outlives the call: the second half of a
        /// two-part enemy reuses it, and RegenerateFloor reads its ID to leave an AC window
        /// unchanged.
        /// </summary>
        private EnemyParam lastEnemy;
        /// <summary>
        /// True between the two halves of a two-part enemy (one with PrefabPath1); while set,
        /// ActivateEnemy skips spacing and selection and places the second prefab.
        /// </summary>
        private bool isDoubleEnemy = false;
        private Vector3 myBack = new Vector3(0,0,-1);
        public static BuildingController Instance { get; private set; }
        private GameObject[] Floors;
        private RenderTexture rt_full;
        private RenderTexture rt_chunk;
        /// <summary>
        /// Windows of the floor being rebuilt; RegenerateFloor sets both at its start and uses them
        /// across its yields.
        /// </summary>
        private GameObject leftWindow;
        private GameObject rightWindow;
        /// <summary>
        /// Heat-mode side selector: true puts the enemy in the left window. It flips only when an
        /// enemy is really created, so successive heat enemies alternate sides.
        /// </summary>
        private bool heatSide = false;
        private bool unactiveNextWindows;
        private Transform kvl;
        private Transform kvr;
        /// <summary>
        /// Truckman floors that still get both windows deactivated; RegenerateFloor decrements it
        /// and nothing here resets it, so at most two floors lose their windows during this
        /// component's life.
        /// </summary>
        private int leftToDrop = 2;

        /// <summary>
        /// Seeds a few starting items on floors 3 to 6, at most one per floor. rndCount caps how
        /// many are placed, and indexList supplies a forced item index for each placement in turn,
        /// where -1 means roll with GetItemIndex. Each chosen window is reopened first, so the item
        /// sits in an open window.
        /// </summary>
        void InitStartFloors()
        {
            // Once rndCount reaches 0 the loop still walks the remaining windows but skips them
            // all.
            var rndCount = Utils.RandomRange(2, 4);

            var indexList = new List<int>();
            // The first placement forces item index 1 unless EnergySlot is above 0 or the energy8
            // experiment runs; every other entry rolls randomly.
            if(GameConstants.EnergySlot > 0 || GameConstants.experiment2ID == GameConstants.Experiment2.energy8)
                indexList = new List<int>() {-1, -1, -1};
            else
                indexList = new List<int>() {1, -1, -1};
            var floorList = new List<int>();

            foreach (var window in windows)
            {
                if (rndCount <= 0)
                    continue;

                // Example: a window under a parent named "4" gets curFloor 4 and may pass; parents
                // "2" or "7" are skipped, as is a second window on floor 4.
                var curFloor = Int32.Parse(window.transform.parent.name);
                //Если это ОЧЕНЬ первые три этажа, то ничего не размещать на них
                if (curFloor < 3 || curFloor > 6 || !Utils.RandomBool() || floorList.Exists(x => x == curFloor))
                    continue;

                // Clears the window, then shows the opened frame and an opened interior before the
                // item goes in.
                HideAllChildObjects(window);
                RegenerateWindow(window, true);
                RegenerateInterior(window, true);

                // For -1, GetItemIndex is retried up to 50 times because it returns -1 whenever
                // its roll exceeds the total chance. If all fail, ActivateItem rolls once more
                // itself and may place nothing, yet the floor is still recorded and the window
                // stays open.
                var r = indexList[0];
                if (r == -1)
                {
                    for (int i = 0; i < 50 && r == -1; i++)
                    {
                        r = BuildingController.GetItemIndex();
                    }
                }
              
                ActivateItem(window, r);
                // Dropping the used entry makes the next placement read the next forced index.
                indexList.RemoveAt(0);
                floorList.Add(curFloor);
                rndCount--;
            }
        }

        /// <summary>
        /// Loading order matters: ReadWindowedItemsData also fills windowItemPrefabs, which
        /// InitStartFloors needs through ActivateItem, so every Read call precedes
        /// InitializeAllFloors, and LoadAllPrefabs needs both enemy tables. Instance is claimed
        /// last, after every window has been rebuilt.
        /// </summary>
        void Awake()
        {
            KVVGStandard = Resources.Load<GameObject>("Prefabs/Floor/KVVG");
            windows = GameObject.FindGameObjectsWithTag("Window");
            Floors = GameObject.FindGameObjectsWithTag("Floor");
            // Parents under which GenerateBirds spawns horizontal enemies.
            parentsHorisontal = GameObject.FindGameObjectsWithTag("HorisontalEnemy");

            ReadWindowItemsData();
            ReadWindowedEnemysData();
            ReadBonusesEnemysData();
            ReadWindowedItemsData();
            ReadEnemyFloorsData();

            InitializeAllFloors();
            LoadAllPrefabs();
            
            // Если экземпляр менеджера уже существует и это не этот объект - уничтожаем объект
            if (Instance == null)
                Instance = this; //иначе - этот
            else if (Instance != this)
                Destroy(gameObject); //этот объект
        }

        /// <summary>
        /// Sizes both render textures as fractions of a 270 by 480 reference screen, multiplying
        /// before dividing to keep integer precision. Example: a 1080 by 1920 screen gives a 400 by
        /// 300 full texture and a 316 by 108 chunk texture. GenerateInteriorTextures reads these
        /// textures, so this must run first.
        /// </summary>
        private void CreateTextures()
        {
            int width = Screen.width * 100/270;
            int height = Screen.height * 75/480;
            
            rt_full = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32);
            FullCamera.targetTexture = rt_full;

            width = Screen.width * 79/270;
            height = Screen.height * 27/480;
            rt_chunk = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32);
            ChunkCamera.targetTexture = rt_chunk;
        }

        /// <summary>
        /// Parses the WindowItems JSON from Resources; a null result is only logged and loading
        /// continues.
        /// </summary>
        private void ReadWindowItemsData()
        {
            var windowItemsAsTextAsset = Resources.Load<TextAsset>("JsonData/WindowItems");
            wndowItems = JsonUtility.FromJson<WindowItems>(windowItemsAsTextAsset.text);
            if (wndowItems == null)
            {
                Utils.LOG_ERROR("WindowItems data is empty");
            }
        }

        /// <summary>
        /// Same pattern for the spacing table consumed by GetFloorDelta.
        /// </summary>
        private void ReadEnemyFloorsData()
        {
            var enemyFloorsAsTextAsset = Resources.Load<TextAsset>("JsonData/EnemyFloors");
            enemyFloors = JsonUtility.FromJson<EnemyFloors>(enemyFloorsAsTextAsset.text);
            if (enemyFloors == null)
            {
                Utils.LOG_ERROR("EnemyFloors data is empty");
            }
        }

        /// <summary>
        /// Every window starts closed with a closed interior; InitStartFloors then reopens a few
        /// for the starting items.
        /// </summary>
        private void InitializeAllFloors()
        {
            foreach (var window in windows)
            {
                HideAllChildObjects(window);
                RegenerateWindow(window, false);
                RegenerateInterior(window, false);
            }
            InitStartFloors();
        }


        /// <summary>
        /// Deactivates every direct child, then destroys whatever was instantiated under the Enemy
        /// child. Destroy takes effect at the end of the frame, so within the same frame Enemy's
        /// childCount still includes those objects, which RegenerateWindow's plank check counts.
        /// </summary>
        private void HideAllChildObjects(GameObject obj)
        {
            foreach (Transform child in obj.transform)
            {
                if(child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                }
            }

            var enemyObject = obj.transform.Find("Enemy");
            if (enemyObject != null)
            {
                for (int i = 0; i < enemyObject.childCount; i++)
                {
                    Destroy(enemyObject.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// Puts a baked sprite behind a live window. Opened windows use one index r for both
        /// interiorsOpen and interiorsOpen_Chunk, since GenerateInteriorTextures baked those arrays
        /// in pairs; closed windows get an independent closed sprite and hide InteriorChunk. The
        /// arrays must already be filled.
        /// </summary>
        private void RegenerateInterior(GameObject window, bool isWindowOpened)
        {
            // Cancels the screen-relative texture size: on a 1080 pixel wide screen the 400 pixel
            // sprite is 4 units at Sprite.Create's default 100 pixels per unit, and scale 0.25
            // brings it to 1 unit, the same on any width.
            float scale = 270f/Screen.width;
            if(isWindowOpened)
            {
                var r = Utils.RandomRange(0, GameConstants.Interior.interiorsOpen.Length);

                var interior = window.transform.Find("Interior");
                interior.localScale = new Vector3(scale, scale, scale);
                interior.gameObject.SetActive(true);
                var renderer = interior.GetComponent<SpriteRenderer>();
                if (renderer != null)
                    renderer.sprite = GameConstants.Interior.interiorsOpen[r];

                interior = window.transform.Find("InteriorChunk");
                interior.localScale = new Vector3(scale, scale, scale);
                interior.gameObject.SetActive(true);
                var chunkRenderer = interior.GetComponent<SpriteRenderer>();
                if (chunkRenderer != null)
                    chunkRenderer.sprite = GameConstants.Interior.interiorsOpen_Chunk[r];
            }
            else
            {
                var interior = window.transform.Find("Interior");
                interior.localScale = new Vector3(scale, scale, scale);
                interior.gameObject.SetActive(true);
                var renderer = interior.GetComponent<SpriteRenderer>();
                if (renderer != null)
                    renderer.sprite = GameConstants.Interior.interiorsClosed[Utils.RandomRange(0, GameConstants.Interior.interiorsClosed.Length)];

                var interiorChunk = window.transform.Find("InteriorChunk");
                interiorChunk.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Bakes 100 open interior pairs and 100 closed interiors into static GameConstants arrays;
        /// the early return skips baking once interiorsOpen is set, so later calls reuse the
        /// sprites. Each pass randomizes regenerateWindow, renders a camera, copies its target into
        /// a new Texture2D and wraps it in a Sprite.
        /// </summary>
        private void GenerateInteriorTextures()
        {
            if (GameConstants.Interior.interiorsOpen != null)
                return;
            
            int texturesNum = 100;
            GameConstants.Interior.interiorsOpen = new Sprite[texturesNum];
            GameConstants.Interior.interiorsOpen_Chunk = new Sprite[texturesNum];
            GameConstants.Interior.interiorsClosed = new Sprite[texturesNum];

            for (int i = 0; i < texturesNum; i++)
            {
                HideAllChildObjects(regenerateWindow);
                RegenerateInterior(true);

                Texture2D texture = new Texture2D(rt_full.width, rt_full.height, TextureFormat.ARGB32, false);
                FullCamera.Render();
                // ReadPixels copies from the active render texture, so the camera's target is made
                // active first and released afterwards.
                RenderTexture.active = (rt_full);
                texture.ReadPixels(new Rect(0, 0, rt_full.width, rt_full.height), 0, 0);
                texture.Apply();
                RenderTexture.active = null;
                GameConstants.Interior.interiorsOpen[i] = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                Texture2D chunkTexture = new Texture2D(rt_chunk.width, rt_chunk.height, TextureFormat.ARGB32, false);
                ChunkCamera.Render();
                RenderTexture.active = (rt_chunk);
                chunkTexture.ReadPixels(new Rect(0, 0, rt_chunk.width, rt_chunk.height), 0, 0);
                chunkTexture.Apply();
                RenderTexture.active = null;
                GameConstants.Interior.interiorsOpen_Chunk[i] = Sprite.Create(chunkTexture, new Rect(0f, 0f, chunkTexture.width, chunkTexture.height), new Vector2(0.5f, 0.5f));
            }

            // Closed interiors need no chunk view, matching RegenerateInterior hiding
            // InteriorChunk on closed windows.
            for (int i = 0; i < GameConstants.Interior.interiorsClosed.Length; i++)
            {
                HideAllChildObjects(regenerateWindow);
                RegenerateInterior(false);

                Texture2D texture = new Texture2D(rt_full.width, rt_full.height, TextureFormat.ARGB32, false);
                FullCamera.Render();
                RenderTexture.active = (rt_full);
                texture.ReadPixels(new Rect(0, 0, rt_full.width, rt_full.height), 0, 0);
                texture.Apply();
                RenderTexture.active = null;
                GameConstants.Interior.interiorsClosed[i] = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            
        }

        /// <summary>
        /// Randomizes the regenerateWindow template, not a live window: one curtain from the opened
        /// or closed list, every room path passed with false, one lamp, and one interior set whose
        /// Left, Center and Right pieces come from the same entry so they match.
        /// </summary>
        private void RegenerateInterior(bool isWindowOpened)
        {
            if(isWindowOpened)
                Utils.ActivateItem(regenerateWindow, wndowItems.openedWindow.curtainList[Utils.RandomRange(0, wndowItems.openedWindow.curtainList.Length)].Path);
            else
                Utils.ActivateItem(regenerateWindow, wndowItems.closedWindow.curtainList[Utils.RandomRange(0, wndowItems.closedWindow.curtainList.Length)].Path);

            foreach (var item in wndowItems.roomList)
            {
                Utils.ActivateItem(regenerateWindow, item.Path, false);
            }
            
            Utils.ActivateItem(regenerateWindow, wndowItems.lampList[Utils.RandomRange(0, wndowItems.lampList.Length)].Path);

            int i = Utils.RandomRange(0, wndowItems.interiorList.Length);
            Utils.ActivateItem(regenerateWindow, wndowItems.interiorList[i].Left);
            Utils.ActivateItem(regenerateWindow, wndowItems.interiorList[i].Center);
            Utils.ActivateItem(regenerateWindow, wndowItems.interiorList[i].Right);
        }

        /// <summary>
        /// Opened windows only get the opened frame. Closed windows get the closed frame and a
        /// random plank, shown only when the window has an Enemy child with nothing under it and
        /// IsPlankPossible passes, so a window holding an enemy or item never gets a plank.
        /// </summary>
        private void RegenerateWindow(GameObject window, bool isWindowOpened)
        {
            if (isWindowOpened)
            {
                Utils.ActivateItem(window, wndowItems.openedWindow.Path, false);
            }
            else
            {
                Utils.ActivateItem(window, wndowItems.closedWindow.Path, false);
                // The plank is drawn before the checks, so its siblings are cleared even when no
                // plank ends up shown.
                string plankPath = wndowItems.closedWindow.plankList[Utils.RandomRange(0, wndowItems.closedWindow.plankList.Length)].Path;
                var plankParent = window.transform.Find(plankPath).parent;

                // When the plank's parent is not the window's own parent, every sibling plank is
                // deactivated so at most the drawn one stays visible.
                var differentObject = window.transform.parent != plankParent;
                if (differentObject)
                {
                    for (int i = 0; i < plankParent.childCount; i++)
                    {
                        plankParent.GetChild(i).gameObject.SetActive(false);
                    }
                }
            

                if (window.transform.Find("Enemy") != null
                    && window.transform.Find("Enemy").childCount == 0
                    && IsPlankPossible())
                {
                    Utils.ActivateItem(window, plankPath, false);
                }
            }
        }

        /// <summary>
        /// Takes the percent chance of the first plankPossibilities range containing
        /// GameConstants.MaxFloor (not MaxGeneratedFloor) and rolls against it; no matching range
        /// means 0 and no plank. Example: chance 30 with a roll of 12.5 gives a plank, with 40 it
        /// does not.
        /// </summary>
        private bool IsPlankPossible()
        {
            if(wndowItems.closedWindow.plankPossibilities == null)
                return false;
            float possibility = 0;
            foreach (Possibilities possibilityPath in wndowItems.closedWindow.plankPossibilities)
            {
                if (possibilityPath.Floor_Min <= GameConstants.MaxFloor && possibilityPath.Floor_Max >= GameConstants.MaxFloor)
                {
                    possibility = possibilityPath.Possibility;
                    break;
                }
            }
            float rnd = Utils.RandomRange(0f, 100f);
            return possibility > 0 && possibility >= rnd;
        }

        /// <summary>
        /// Copies Delta_Min and Delta_Max from the first range whose half-open [Floor_Min,
        /// Floor_Max) holds MaxGeneratedFloor; with no match the previous values stay. Example:
        /// ranges 0-10 and 10-50 put floor 10 into the second.
        /// </summary>
        private void GetFloorDelta()
        {
            foreach (SkipFloor floorData in enemyFloors.enemyFloors)
            {
                if (floorData.Floor_Min <= GameConstants.MaxGeneratedFloor && floorData.Floor_Max > GameConstants.MaxGeneratedFloor)
                {
                    floorDeltaMin = floorData.Delta_Min;
                    floorDeltaMax = floorData.Delta_Max;
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the KVVG clone an earlier rebuild put under each window's Closed child.
        /// Instantiate names copies with a (Clone) suffix, and Find returns one match, enough
        /// because RegenerateFloor adds at most one per window.
        /// </summary>
        void DestroyKVVG(GameObject windowLeft, GameObject windowRight)
        {
            kvl = windowLeft.transform.Find("Closed").Find("KVVG(Clone)");
            kvr = windowRight.transform.Find("Closed").Find("KVVG(Clone)");
            if(kvl != null)
                Destroy(kvl.gameObject);
            if(kvr != null)
                Destroy(kvr.gameObject);
        }

        /// <summary>
        /// True only while generating floor 9 in the energy8 experiment; that floor forces item
        /// index 1 beside any enemy and bypasses the normal item logic.
        /// </summary>
        bool EnergyFloorExperiment()
        {
            return GameConstants.experiment2ID == GameConstants.Experiment2.energy8 && GameConstants.MaxGeneratedFloor == 9;
        }

        /// <summary>
        /// Scroll distance for this frame from Utils.GetNextStep, applied to every floor.
        /// </summary>
        float nextStep;
        
        /// <summary>
        /// Rebuilds one recycled floor, spreading the work over frames with yield return null.
        /// Everything before the first yield runs inside Update's StartCoroutine call, before
        /// MaxGeneratedFloor is incremented, so the truckman, scosser, enemy and item decisions see
        /// this floor's own number.
        /// </summary>
        IEnumerator RegenerateFloor(GameObject activeFloor, GameObject[] Floors)
        {
            leftWindow = activeFloor.transform.Find("LeftWindow").gameObject;
            rightWindow = activeFloor.transform.Find("RightWindow").gameObject;

            // Clears last round's KVVG objects and reactivates both windows, which a truckman
            // floor may have turned off.
            DestroyKVVG(leftWindow, rightWindow);

            leftWindow.SetActive(true);
            rightWindow.SetActive(true);

            HideAllChildObjects(leftWindow);
            HideAllChildObjects(rightWindow);

            // Stale truckman or scosser children go before IsTruckManFloor and IsScosserFloor may
            // spawn new ones.
            HideTruckMan(activeFloor);
            HideScosser(activeFloor);

            GetFloorDelta();

            // Both checks run unconditionally because each may instantiate its character on its
            // trigger floor.
            bool isTruckMan = IsTruckManFloor(activeFloor);
            bool isScosser = IsScosserFloor(activeFloor);
            // Quiet floor: both windows stay closed with no enemy or item while a truckman or
            // scosser floor is not yet shown, or while necessarySpaces still counts the gap after
            // the first half of a two-part enemy.
            if ((isTruckMan && !GameConstants.isTruckManShowed) ||(isScosser && !GameConstants.isScosserShowed) || necessarySpaces > 0)
            {
                // The count drops on every quiet floor, including truckman ones, and is clamped so
                // it never goes below 0.
                necessarySpaces--;
                if (necessarySpaces < 0)
                    necessarySpaces = 0;
                // This frame break lets the Destroy calls from HideAllChildObjects finish, so the
                // Enemy children are gone before RegenerateWindow checks for planks.
                yield return null;
                RegenerateWindow(leftWindow, false);
                RegenerateWindow(rightWindow, false);
                yield return null;
                RegenerateInterior(leftWindow, false);
                RegenerateInterior(rightWindow, false);
            } else {
                // Heat mode uses heatSide so enemies alternate; otherwise the enemy window is a
                // coin flip.
                bool inLeftWindow = GameConstants.isHeat ? heatSide : Utils.RandomBool();
                var isEnemyCreated = ActivateEnemy(inLeftWindow ? leftWindow : rightWindow);
                bool isCreatedItemLeft = false;
                bool isCreatedItemRight = false;

                if(GameConstants.isHeat)
                {
                    // Counts heat floors down to 0 without going negative.
                    if (GameConstants.heatFloorLeft-1 >= 0)
                        --GameConstants.heatFloorLeft;

                    heatSide = isEnemyCreated ? !heatSide : heatSide;
                }
                
                // Energy experiment floor: item 1 goes into the window without the enemy, or the
                // right one if no enemy was placed.
                if(EnergyFloorExperiment())
                {
                    if(isEnemyCreated)
                    {
                        if(inLeftWindow)
                            isCreatedItemRight = ActivateItem(rightWindow, 1);
                        else
                            isCreatedItemLeft = ActivateItem(leftWindow, 1);
                    }
                    else
                    {
                        isCreatedItemRight = ActivateItem(rightWindow, 1);
                    }
                }
                
                // In crazy money GetItemIndex returns 0, so each window without the enemy tries
                // for the first item of the list; ActivateItem can still return false and leave
                // that window closed.
                if(GameConstants.isCrazyMoney && !EnergyFloorExperiment())
                {
                    if (isEnemyCreated)
                    {
                        if (inLeftWindow)
                            isCreatedItemRight = ActivateItem(rightWindow, -1);
                        else
                            isCreatedItemLeft = ActivateItem(leftWindow, -1);
                    } else
                    {
                        isCreatedItemRight = ActivateItem(rightWindow, -1);
                        isCreatedItemLeft = ActivateItem(leftWindow, -1);
                    }
                    
                } 
                else if (!EnergyFloorExperiment())
                {
                    // Normal case: each window not holding the enemy gets one item roll.
                    isCreatedItemLeft = (isEnemyCreated && inLeftWindow) ? false : ActivateItem(leftWindow, -1);
                    isCreatedItemRight = (isEnemyCreated && !inLeftWindow) ? false : ActivateItem(rightWindow, -1);
                }

                yield return null;

                // A window opens when it holds the enemy or an item; this decides its frame,
                // interior and KVVG below.
                bool isLeftWindowOpened = (inLeftWindow && isEnemyCreated) || isCreatedItemLeft ? true : false;
                bool isRightWindowOpened = (!inLeftWindow && isEnemyCreated) || isCreatedItemRight ? true : false;
            
                // Windows are rebuilt only once lastEnemy has been set by some selection, and the
                // window holding a newly placed AC is left as it is.
                if (lastEnemy != null)
                {
                    //Для "AC"
                    bool isAC = lastEnemy.ID.Equals("AC");
                    bool dontChangeWindow = isAC && isEnemyCreated && inLeftWindow; 
                    if (!dontChangeWindow)
                    {
                        RegenerateWindow(leftWindow, isLeftWindowOpened);
                        RegenerateInterior(leftWindow, isLeftWindowOpened);
                    }
                }

                yield return null;
            
                if (lastEnemy != null)
                {
                    //Для "AC"
                    bool isAC = lastEnemy.ID.Equals("AC");
                    bool dontChangeWindow = isAC && isEnemyCreated && !inLeftWindow;
                    if (!dontChangeWindow)
                    {
                        RegenerateWindow(rightWindow, isRightWindowOpened);
                        RegenerateInterior(rightWindow, isRightWindowOpened);
                    }
                }

                yield return null;

                // Each closed window gets a KVVG with a random z tilt between -20 and 20 degrees;
                // DestroyKVVG removes it when the floor is next rebuilt.
                if (!isLeftWindowOpened && GameConstants.isKVVG)
                {

                    var kvvz = Instantiate(KVVGStandard, leftWindow.transform.Find("Closed"));
                    kvvz.transform.localEulerAngles = new Vector3(0, 0, Utils.RandomRange(-20f, 20f));
                }
                if (!isRightWindowOpened && GameConstants.isKVVG)
                {
                    var kvvz = Instantiate(KVVGStandard, rightWindow.transform.Find("Closed"));
                    kvvz.transform.localEulerAngles = new Vector3(0, 0, Utils.RandomRange(-20f, 20f));
                }

                // kvvgFloorLeft drops once per floor with at least one closed window, never below
                // 0.
                if (!isRightWindowOpened || !isLeftWindowOpened)
                {
                    if (GameConstants.isKVVG && GameConstants.kvvgFloorLeft-1 >= 0)
                        --GameConstants.kvvgFloorLeft;
                }
            }

            // IsTruckManFloor is true on three floors; with a truckman floor of 20 and leftToDrop
            // at 2, floors 20 and 21 lose both windows and 22 keeps them.
            if(isTruckMan && leftToDrop > 0 && !GameConstants.isTruckManShowed)
            {
                leftWindow.SetActive(false);
                rightWindow.SetActive(false);
                leftToDrop--;
            }
        }

        /// <summary>
        /// Runs only while the game is not over: counts down power-up timers, then scrolls and
        /// recycles floors.
        /// </summary>
        void Update()
        {
            if (GameConstants.isGameOver)
                return;

            // Energy and crazy money timers tick while their flag is set; when one goes below 0
            // its flag clears, and energy also zeroes its extra speed.
            if(GameConstants.isEnergy)
            {
                GameConstants.EnergyTime -= Time.deltaTime;

                if(GameConstants.EnergyTime < 0)
                {
                    GameConstants.isEnergy = false;
                    SetDefaultCustomSpeed();
                }
            }

            // God mode timers tick only while positive, and their flags clear on the frame they
            // pass below 0.
            if(GameConstants.isGodModeShield && GameConstants.GodModeShieldTime > 0)
            {
                GameConstants.GodModeShieldTime -= Time.deltaTime;

                if(GameConstants.GodModeShieldTime < 0)
                {
                    GameConstants.isGodModeShield = false;
                }
            }

            if(GameConstants.isGodModeRevive && GameConstants.GodModeReviveTime > 0)
            {
                GameConstants.GodModeReviveTime -= Time.deltaTime;

                if(GameConstants.GodModeReviveTime < 0)
                {
                    GameConstants.isGodModeRevive = false;
                }
            }

            if(GameConstants.isCrazyMoney)
            {
                GameConstants.CrazyMoneyTime -= Time.deltaTime;

                if(GameConstants.CrazyMoneyTime < 0)
                {
                    GameConstants.isCrazyMoney = false;
                }
            }

            nextStep = Utils.GetNextStep();

            foreach (var activeFloor in Floors)
            {
                // Each floor moves by nextStep toward negative z, and its z is snapped with
                // Utils.RoundToNearestPixel.
                vectorStep = nextStep*myBack+activeFloor.transform.position;
                vectorStep.z = Utils.RoundToNearestPixel(vectorStep.z);
                activeFloor.transform.position = vectorStep;

                if (activeFloor.transform.position.z < GameConstants.Game.UnityScreenMin)
                {
                    // Wraps the floor to the top, carrying over the overshoot so spacing is kept:
                    // with UnityScreenMin -10, UnityScreenMax 50 and z -10.3 the new z is 49.7. x
                    // and y reset to 0.
                    activeFloor.transform.position = new Vector3(0,0,GameConstants.Game.UnityScreenMax - (GameConstants.Game.UnityScreenMin - activeFloor.transform.position.z));
                    // HideTruckMan and HideScosser compare against this new name.
                    activeFloor.name = GameConstants.MaxGeneratedFloor.ToString();

                    StartCoroutine(RegenerateFloor(activeFloor, Floors));

                    // Incremented after StartCoroutine, so the coroutine's first segment still
                    // sees this floor's number.
                    GameConstants.MaxGeneratedFloor++;
                }
            }
        }

        private void SetDefaultCustomSpeed()
        {
            GameConstants.Speed.ENERGY_SPEED = 0f;
        }

        /// <summary>
        /// True for the truckman floor and the two after it, e.g. 30, 31 and 32 for a TruckManFloor
        /// of 30. On the first, while the truckman is not yet shown, it also spawns the Truckman
        /// prefab under the floor and names it so HideTruckMan can find it.
        /// </summary>
        private bool IsTruckManFloor(GameObject activeFloor)
        {
            if(GameConstants.MaxGeneratedFloor == GameConstants.TruckManFloor + 1 || GameConstants.MaxGeneratedFloor == GameConstants.TruckManFloor + 2)
                return true;
            if (GameConstants.MaxGeneratedFloor == GameConstants.TruckManFloor && !GameConstants.isTruckManShowed)
            {
                var truckMan = Instantiate(Resources.Load("Prefabs/TruckMan/Truckman1"), activeFloor.transform) as GameObject;
                truckMan.name = "Truckman";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule for the scosser: true on ScosserFloor and the two floors after it, spawning a
        /// Scosser on the first if it is not yet shown.
        /// </summary>
        private bool IsScosserFloor(GameObject activeFloor)
        {
            if (GameConstants.MaxGeneratedFloor == GameConstants.ScosserFloor + 1 || GameConstants.MaxGeneratedFloor == GameConstants.ScosserFloor + 2)
                return true;
            if (GameConstants.MaxGeneratedFloor == GameConstants.ScosserFloor && !GameConstants.isScosserShowed)
            {
                var scosser = Instantiate(Resources.Load("Prefabs/Scosser/Scosser1"), activeFloor.transform) as GameObject;
                scosser.name = "Scosser";
                return true;
            }

            return false;
        }

        private void HideTruckMan(GameObject activeFloor)
        {
            //если перешли на следующий этаж после появления TruckMan - удалить его
            if (activeFloor.name.Equals((GameConstants.TruckManFloor + GameConstants.DefaultFloor).ToString()))
            {
                // Fires when this floor object is recycled as number TruckManFloor + DefaultFloor,
                // removing the Truckman child spawned under it.
                var truckMan = activeFloor.transform.Find("Truckman");
                if (truckMan != null)
                {
                    Destroy(truckMan.gameObject);
                }
            }
        }

        /// <summary>
        /// Removes the Scosser child by the same rule, using ScosserFloor + DefaultFloor.
        /// </summary>
        private void HideScosser(GameObject activeFloor)
        {
            if (activeFloor.name.Equals((GameConstants.ScosserFloor + GameConstants.DefaultFloor).ToString()))
            {
                var scosser = activeFloor.transform.Find("Scosser");
                if (scosser != null)
                {
                    Destroy(scosser.gameObject);
                }
            }
        }

        #region Enemys

        public Enemys windowedEnemys;
        public Enemys bonusesEnemys;
        
        private void ReadWindowedEnemysData()
        {
            var enemyAsTextAsset = Resources.Load<TextAsset>("JsonData/WindowEnemys");
            windowedEnemys = JsonUtility.FromJson<Enemys>(enemyAsTextAsset.text);
            if (windowedEnemys == null)
            {
                Utils.LOG_ERROR("WindowedEnemys data is empty");
            }
        }

        private void ReadBonusesEnemysData()
        {
            var bonusesEnemyAsTextAsset = Resources.Load<TextAsset>("JsonData/BonusesEnemy");
            bonusesEnemys = JsonUtility.FromJson<Enemys>(bonusesEnemyAsTextAsset.text);
            if (bonusesEnemys == null)
            {
                Utils.LOG_ERROR("BonusesEnemy data is empty");
            }
        }

        /// <summary>
        /// Weighted pick of a regular enemy. In heat mode index 2 wins once that enemy's MinFloor
        /// is reached. Otherwise a roll over the summed weights is matched against cumulative
        /// ranges: weights 50, 30, 20 and a roll of 65 skip 0-50 and land in 50-80, giving 1. Both
        /// ends are inclusive, so exactly 50 picks 0. An empty list gives -1.
        /// </summary>
        private int GetEnemyIndex()
        {
            if (GameConstants.isHeat && windowedEnemys.enemysList[2].MinFloor + GameConstants.FirstFloor <= GameConstants.MaxGeneratedFloor)
                return 2;

            var possibilities = new float[windowedEnemys.enemysList.Length];
            float maximum = 0;
            for (int i = 0; i < windowedEnemys.enemysList.Length; i++)
            {
                possibilities[i] = windowedEnemys.enemysList[i].Possibility;
                maximum += possibilities[i];
            }

            float random = Utils.RandomRange(0, maximum);
            float sum_of_prob = 0;

            for (int i = 0; i < possibilities.Length; i++)
            {
                if (sum_of_prob <= random && random <= sum_of_prob + possibilities[i])
                    return i;
                sum_of_prob += possibilities[i];
            }
            return -1;
        }

        /// <summary>
        /// Places the floor's enemy under Parent's Enemy child and reports whether one counts as
        /// created. Outside a two-part enemy it first enforces spacing, then picks a bonus enemy
        /// while BonusesEnemyCount lasts or a weighted regular one, and records the floor in
        /// previousEnemyFloor.
        /// </summary>
        private bool ActivateEnemy(GameObject Parent)
        {
            if (!isDoubleEnemy)
            {
                // Spacing: with previousEnemyFloor 10 and floorDeltaMin 2, floor 11 is refused
                // because 12 > 11; if nextEnemyFloor is then rolled as 13, floor 12 is refused by
                // the next test and floor 13 passes.
                if(previousEnemyFloor != 0 && previousEnemyFloor + floorDeltaMin > GameConstants.MaxGeneratedFloor)
                    return false;
                if(nextEnemyFloor == 0 && previousEnemyFloor != 0)
                {
                    nextEnemyFloor = previousEnemyFloor + Utils.RandomRange(floorDeltaMin, floorDeltaMax);
                }
                if (GameConstants.MaxGeneratedFloor < nextEnemyFloor)
                    return false;
                
                // One bonus slot is spent per bonus selection, even if the enemy is later not
                // spawned.
                if (GameConstants.BonusesEnemyCount > 0)
                {
                    GameConstants.BonusesEnemyCount--;
                    //выбираем бонусного врага
                    for (;;)
                    {
                        // Redraws until a candidate's MinFloor is reached and EnemyRules allows
                        // it, so at least one listed enemy must qualify. An ID seen for the first
                        // time is registered with its OnlyOneOnScreen flag and accepted; later it
                        // is accepted only if that flag is false.
                        var index = Utils.RandomRange(0, bonusesEnemys.enemysList.Length);
                        lastEnemy = bonusesEnemys.enemysList[index];

                        //если этаж позволяет и в данную игровую пещерку можно добавлять еще врагов
                        if (lastEnemy.MinFloor + GameConstants.FirstFloor <= GameConstants.MaxGeneratedFloor)
                        {
                            if (!GameConstants.EnemyRules.ContainsKey(lastEnemy.ID))
                            {
                                GameConstants.EnemyRules.Add(lastEnemy.ID, lastEnemy.OnlyOneOnScreen);
                                break;
                            }
                            else if (!GameConstants.EnemyRules[lastEnemy.ID])
                            {
                                break;
                            }
                        }
                    }
                    //Since Whale is a bonuse enemy we have to initilize its component here

                    if (lastEnemy.ID.Equals("DON'T PANIC"))
                    {
                        // This bonus enemy only sets the whale flags and parameters; nothing
                        // spawns in the window, and previousEnemyFloor and nextEnemyFloor stay
                        // unchanged.
                        GameConstants.isWhale_petun = true;
                        GameConstants.Whale_petun_Param = lastEnemy;
                        return true;
                    }
                }
                else
                {
                    //выбираем врага
                    for (;;)
                    {
                        // GetEnemyIndex returns -1 when its roll misses every weight; that ends
                        // the attempt with no enemy.
                        int index = GetEnemyIndex();
                        if (index == -1)
                            return false;
                        lastEnemy = windowedEnemys.enemysList[index];

                        //если этаж позволяет и в данную игровую пещерку можно добавлять еще врагов
                        if (lastEnemy.MinFloor + GameConstants.FirstFloor <= GameConstants.MaxGeneratedFloor)
                        {
                            if (!GameConstants.EnemyRules.ContainsKey(lastEnemy.ID))
                            {
                                GameConstants.EnemyRules.Add(lastEnemy.ID, lastEnemy.OnlyOneOnScreen);
                                break;
                            }
                            else if (!GameConstants.EnemyRules[lastEnemy.ID])
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // With windowed enemies disabled nothing spawns, though the selection above may
            // already have updated EnemyRules and BonusesEnemyCount.
            if (!GameConstants.PerformanceSettings.WindowedEnemies)
            {
                return false;
            }
            
            // Horizontal enemies go under a HorisontalEnemy parent rather than Parent, yet return
            // true, so RegenerateFloor still opens the chosen window.
            if(lastEnemy.EnemyType == EnemyParam.ENEMY_TYPE.HORISONTAL)
            {
                GenerateBirds();
                return true;
            }

            //создаем выбранный объект
            var enemyObject = Parent.transform.Find("Enemy");
            if (enemyObject != null)
            {
                enemyObject.gameObject.SetActive(true);

                GameObject enemy;
                //создание AC
                if (String.IsNullOrEmpty(lastEnemy.PrefabPath1))
                {
                    // Single-prefab enemy from the loadedPrefabs cache. Resetting nextEnemyFloor
                    // makes the next spacing roll from this floor.
                    enemy = Instantiate(loadedPrefabs[lastEnemy.PrefabPath], enemyObject);
                    nextEnemyFloor = 0;
                    
                    AC ac = enemy.GetComponent<AC>();
                    if (ac != null)
                    {
                        ac.Initialize(lastEnemy);
                    }


                    // With a Spawn value the SpawnObject component handles the extra spawn;
                    // otherwise the instance is named after the enemy ID.
                    if (!String.IsNullOrEmpty(lastEnemy.Spawn))
                    {
                        var spawnObject = enemy.GetComponent<SpawnObject>();
                        if (spawnObject != null)
                        {
                            spawnObject.CreateSpawnObject(lastEnemy, enemy);
                        }
                    }
                    else {
                        enemy.name = lastEnemy.ID;
                    }
                }
                //создание IceBear, Swarm, LTS, FourCats
                else
                {
                    //если пчелы или медведь
                    if (!isDoubleEnemy)
                    {
                        // The first half sets how many quiet floors follow. With 2, the first half
                        // lands on floor N, RegenerateFloor keeps N+1 and N+2 quiet without
                        // calling here, and N+3 gets the second half.
                        necessarySpaces = Utils.RandomRange(lastEnemy.MinSpaceBetweenBonuses, lastEnemy.MaxSpaceBetweenBonuses);
                    }
                    // The first call uses PrefabPath1 and the second PrefabPath; the cache holds
                    // PrefabPath entries, so PrefabPath1 falls back to Resources.Load unless it
                    // equals some cached path.
                    string pathToPrefab1 = isDoubleEnemy ? lastEnemy.PrefabPath : lastEnemy.PrefabPath1;
                    //если пытаемся загрузить из кэша
                    if (loadedPrefabs.ContainsKey(pathToPrefab1))
                    {
                        enemy = Instantiate(loadedPrefabs[pathToPrefab1], enemyObject);
                    }
                    //иначе грузим с диска
                    else
                        enemy = Instantiate(Resources.Load<GameObject>(pathToPrefab1), enemyObject);

                    enemy.name = pathToPrefab1;

                    var spawnObject = enemy.GetComponent<SpawnObject>();
                    if (spawnObject != null)
                    {
                        spawnObject.CreateSpawnObject(lastEnemy, enemy);
                    }

                    // Both halves set nextEnemyFloor from the enemy's own FloorDeltaMin and
                    // FloorDeltaMax, and the toggle makes the next call handle the other half.
                    nextEnemyFloor = GameConstants.MaxGeneratedFloor + Utils.RandomRange(lastEnemy.FloorDeltaMin, lastEnemy.FloorDeltaMax);
                    isDoubleEnemy = !isDoubleEnemy;
                }
                var enemyComponent = enemy.GetComponent<Enemy>();
                if (enemyComponent != null)
                {
                    enemyComponent.Initialize(lastEnemy);
                }
            }
            else return false;

            // Reached after each placed windowed enemy, including both halves; the whale and birds
            // paths return earlier.
            previousEnemyFloor = GameConstants.MaxGeneratedFloor;
            return true;
        }

        /// <summary>
        /// Enemy prefab cache keyed by PrefabPath, filled from both tables; on a repeated path the
        /// first loaded prefab stays.
        /// </summary>
        public Dictionary<string, GameObject> loadedPrefabs = new Dictionary<string, GameObject>();
        private void LoadAllPrefabs()
        {
            foreach (var enemy in windowedEnemys.enemysList)
            {
                var enemyPrefab = Resources.Load<GameObject>(enemy.PrefabPath);
                if (!loadedPrefabs.ContainsKey(enemy.PrefabPath))
                    loadedPrefabs.Add(enemy.PrefabPath, enemyPrefab);
            }
            foreach (var enemy in bonusesEnemys.enemysList)
            {
                var enemyPrefab = Resources.Load<GameObject>(enemy.PrefabPath);
                if (!loadedPrefabs.ContainsKey(enemy.PrefabPath))
                    loadedPrefabs.Add(enemy.PrefabPath, enemyPrefab);
            }
        }

        private Vector3 vectorStep;
        GameObject[] parentsHorisontal;
        /// <summary>
        /// Quiet floors still owed after the first half of a two-part enemy; RegenerateFloor counts
        /// it down.
        /// </summary>
        private int necessarySpaces;
        /// <summary>
        /// Spawns a short diagonal line of the horizontal enemy under a random HorisontalEnemy
        /// parent: bird 0 at (0, 0), bird 1 at (-0.7, 1), bird 2 at (-1.4, 2). Each prefab needs an
        /// Enemy component, since it is initialized without a null check.
        /// </summary>
        private void GenerateBirds()
        {
            GameObject parent = parentsHorisontal[Utils.RandomRange(0, parentsHorisontal.Length)];
            var birdsCount = Utils.RandomRange(1, 4);
            for (int i = 0; i < birdsCount; i++)
            {
                var enemyPrefab = Instantiate(Resources.Load(lastEnemy.PrefabPath), parent.transform) as GameObject;
                enemyPrefab.name = lastEnemy.ID;
                
                var enemy = enemyPrefab.GetComponent<Enemy>();
                enemy.Initialize(lastEnemy);
                enemyPrefab.transform.localPosition = new Vector3(-i * 0.7f, i, 0);
            }
            nextEnemyFloor = 0;
            // Pushes the next enemy further by the bird count: on floor 40 with 3 birds
            // previousEnemyFloor becomes 43, so with floorDeltaMin 2 the next enemy comes no
            // earlier than floor 45.
            previousEnemyFloor = GameConstants.MaxGeneratedFloor + birdsCount;
        }
        #endregion

        #region Items

        /// <summary>
        /// Static so the static GetItemIndex can read it; each Awake overwrites it.
        /// </summary>
        public static Items windowedItems;
        private GameObject Item;

        /// <summary>
        /// Parses the item table, logging a null result, then caches item prefabs.
        /// </summary>
        private void ReadWindowedItemsData()
        {
            var windowedItemsAsTextAsset = Resources.Load<TextAsset>("JsonData/WindowedItems");
            windowedItems = JsonUtility.FromJson<Items>(windowedItemsAsTextAsset.text);

            if (windowedItems == null)
            {
                Utils.LOG_ERROR("WindowedItems data is empty");
            }

            LoadWindowItemPrefabs();
        }

        /// <summary>
        /// Item prefab cache keyed by path, holding each item's PrefabPath and each possibility's
        /// PrefabPath, such as the money variants GetMoneyPrefab picks from.
        /// </summary>
        Dictionary<string, GameObject> windowItemPrefabs = new Dictionary<string, GameObject>() { };

        void LoadWindowItemPrefabs()
        {
            // Filled only while empty. Dictionary.Add throws on a repeated key, so each path may
            // appear only once across the table.
            if (windowItemPrefabs.Count == 0)
                windowedItems.itemsList.ToList().ForEach(x =>
                {
                    if (x.PrefabPath != null)
                        windowItemPrefabs.Add(x.PrefabPath, Resources.Load<GameObject>(x.PrefabPath));
                    if (x.possibilities != null)
                        x.possibilities.ToList().ForEach(y =>
                        {
                            if (y.PrefabPath != null)
                                windowItemPrefabs.Add(y.PrefabPath, Resources.Load<GameObject>(y.PrefabPath));
                        });
                });
        }

        /// <summary>
        /// An uncached path throws KeyNotFoundException.
        /// </summary>
        GameObject GetWindowedItemPrefab(string path)
        {
            return windowItemPrefabs[path];
        }

        /// <summary>
        /// Instantiates an item under Parent's Enemy child and reports success. A forced index
        /// replaces the rolled one, though GetItemIndex still runs; -1 or disabled items give
        /// false.
        /// </summary>
        private bool ActivateItem(GameObject Parent, int forceIndex = -1)
        {
            var index = GetItemIndex();
            if (forceIndex != -1)
                index = forceIndex;

            //защита от фейлов
            if (index == -1)
                return false;
            
            if(!GameConstants.PerformanceSettings.Items)
            {
                return false;
            }

            // Generated katanas are counted so IsKatanaPossible can cap further ones; with the
            // UrbanKendo head item worn, UrbanKendoEffect.HelmetLightShow is called.
            if (windowedItems.itemsList[index].ID.Equals("Katana"))
            {
                GameConstants.KatanaGenerated++;

                if (GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "UrbanKendo")
                {
                    UrbanKendoEffect.HelmetLightShow();
                }
            }
            // Helmets are counted the same way for IsHelmetPossible.
            if (windowedItems.itemsList[index].ID.Equals("Helmet"))
            {
                GameConstants.HelmetGenerated++;
            }

            if (windowedItems.itemsList[index].ID.Equals("Money"))
            {
                windowedItems.itemsList[index].Money = windowedItems.itemsList[index].Money;
            }

            // Items share the Enemy child with enemies, so HideAllChildObjects and the plank check
            // treat them alike.
            var enemyObject = Parent.transform.Find("Enemy");
            enemyObject.gameObject.SetActive(true);
            // Money picks its prefab variant by the scaled amount in GetMoneyPrefab.
            if (windowedItems.itemsList[index].ID.Equals("Money"))
            {
                this.Item = Instantiate(GetWindowedItemPrefab(GetMoneyPrefab(windowedItems.itemsList[index])), enemyObject);
            }
            else
            {
                this.Item = Instantiate(GetWindowedItemPrefab(windowedItems.itemsList[index].PrefabPath), enemyObject);
            }

            // Each item prefab must carry an Item component, initialized with its table entry.
            this.Item.GetComponent<Item>().Initialize(windowedItems.itemsList[index]);

            return true;
        }

        /// <summary>
        /// Allows a katana only while owned katanas, and owned plus generated ones, stay below the
        /// slot count plus the achievement bonus. Example: capacity 2 + 1 = 3 with 1 owned and 2
        /// generated gives 3 &lt; 3, false, so no katana.
        /// </summary>
        static bool IsKatanaPossible()
        {
            if (!GameConstants.isKatanaEnabled)
                return false;
            return GameConstants.Katana < GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc
                   && GameConstants.Katana + GameConstants.KatanaGenerated < GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc;
        }
        /// <summary>
        /// Same capacity rule for helmets.
        /// </summary>
        static bool IsHelmetPossible()
        {
            if (!GameConstants.isHelmetEnabled)
                return false;

            return GameConstants.Helmet < GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc
                   && GameConstants.Helmet + GameConstants.HelmetGenerated < GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc;
        }
        
        /// <summary>
        /// Rolls which item, if any, a window gets. Crazy money and heat always give index 0.
        /// Otherwise weights are built for Energy, Box, Money, Katana and Helmet, others staying 0,
        /// and a 0 to 100 roll is matched against cumulative ranges, so totals below 100 leave a
        /// chance of -1. Example with Energy 5, Box 10, Money 25 in that order: 72 gives -1, 12
        /// lands in Box's 5-15.
        /// </summary>
        public static int GetItemIndex()
        {
            if (GameConstants.isCrazyMoney || GameConstants.isHeat)
                return 0;

            var possibilities = new float[windowedItems.itemsList.Length];
            float maximum = 0;
            for (int i = 0; i < windowedItems.itemsList.Length; i++)
            {
                if (windowedItems.itemsList[i].ID.Equals("Energy"))
                {
                    possibilities[i] = windowedItems.itemsList[i].Possibility + GameConstants.Cheats.EnergyPossibility;
                    maximum += possibilities[i];
                }
                else if (windowedItems.itemsList[i].ID.Equals("Box"))
                {
							
                    // The gifts multiplier skill scales the box weight; the cheat bonus is added
                    // after scaling.
                    var skill = GameConstants.WearbaleItems.activeSkills.Find(x => x.Id == "itemskill.giftsmult");
                    var curMult = 1;
                    if (skill != null)
                        curMult = skill.DegreeOfInfluence;

                    possibilities[i] = windowedItems.itemsList[i].Possibility*curMult + GameConstants.Cheats.BoxPossibility;
                    maximum += possibilities[i];
                }
                else if (windowedItems.itemsList[i].ID.Equals("Money"))
                {
                    possibilities[i] = GetMoneyPossibility(windowedItems.itemsList[i].possibilities);
                    maximum += possibilities[i];
                }
                // Katana and Helmet get weight 0 when their capacity is full, and the sword-count
                // skill multiplies the katana weight.
                if (windowedItems.itemsList[i].ID.Equals("Katana"))
                {
                    if(!IsKatanaPossible())
                        possibilities[i] = 0;
                    else
                    {
                        float mult = 1;
                        var item = GameConstants.WearbaleItems.activeSkills.Find(x => x.Id == "itemskill.swordscountmultiplier");
                        if (item != null)
                        {
                            mult = item.DegreeOfInfluence;
                        }

                        possibilities[i] = GetKatanaPossibility(windowedItems.itemsList[i].possibilities) * mult;
                        maximum += possibilities[i];
                    }
                }
           
                if (windowedItems.itemsList[i].ID.Equals("Helmet"))
                {
                    if (!IsHelmetPossible())
                        possibilities[i] = 0;
                    else
                    {
                        possibilities[i] = GetHelmetPossibility(windowedItems.itemsList[i].possibilities);
                        maximum += possibilities[i];
                    }
                }
            }

            float random = Utils.RandomRange(0f, 100f);
            if (random > maximum)
                return -1;

            // The total is reused as the running lower bound; bounds are inclusive, so a roll on a
            // boundary picks the earlier item.
            maximum = 0;

            for (int i = 0; i < possibilities.Length; i++)
            {
                if (maximum <= random && random <= maximum + possibilities[i])
                    return i;
                maximum += possibilities[i];
            }
            return -1;
        }

        /// <summary>
        /// Chance from the first range whose inclusive Floor_Min to Floor_Max holds
        /// MaxGeneratedFloor, or 25 when none matches.
        /// </summary>
        static float GetMoneyPossibility(Possibilities[] possibilities)
        {
            foreach (Possibilities possible in possibilities)
            {
                if (possible.Floor_Min <= GameConstants.MaxGeneratedFloor && GameConstants.MaxGeneratedFloor <= possible.Floor_Max)
                {
                    return possible.Possibility;
                }
            }
            //поумолчанию
            return 25;
        }
        /// <summary>
        /// Same lookup for katanas, defaulting to 1.
        /// </summary>
        static float GetKatanaPossibility(Possibilities[] possibilities)
        {
            foreach (Possibilities possible in possibilities)
            {
                if (possible.Floor_Min <= GameConstants.MaxGeneratedFloor && GameConstants.MaxGeneratedFloor <= possible.Floor_Max)
                {
                    return possible.Possibility;
                }
            }
            //поумолчанию
            return 1;
        }
        /// <summary>
        /// Same lookup for helmets, defaulting to 1.
        /// </summary>
        static float GetHelmetPossibility(Possibilities[] possibilities)
        {
            foreach (Possibilities possible in possibilities)
            {
                if (possible.Floor_Min <= GameConstants.MaxGeneratedFloor && GameConstants.MaxGeneratedFloor <= possible.Floor_Max)
                {
                    return possible.Possibility;
                }
            }
            //поумолчанию
            return 1;
        }

        /// <summary>
        /// Scales the base amount and returns the prefab of the first money range containing it, or
        /// the last possibility when none does. The int cast truncates Money_Mult to tenths: Money
        /// 10, Money_Mult 1.5 and MoneyMultiplier 2 give 10 × 15 × 2 / 10 = 30, and a Money_Mult of
        /// 1.25 counts as 1.2.
        /// </summary>
        static string GetMoneyPrefab(ItemParams item)
        {
            int money = item.Money * (int)(GameConstants.AchievementSkills.Money_Mult * 10) * GameConstants.Shop.MoneyMultiplier / 10;
            // Crazy money and heat multiply the amount again before the range lookup.
            if (GameConstants.isCrazyMoney || GameConstants.isHeat)
                money *= GameConstants.Shop.MoneyMultiplier2;

            foreach (Possibilities possible in item.possibilities)
            {
                if (possible.Money_Min <= money && money <= possible.Money_Max)
                {
                    return possible.PrefabPath;
                }
            }
            //поумолчанию
            return item.possibilities[item.possibilities.Length - 1].PrefabPath;
        }

        #endregion
    }
}
