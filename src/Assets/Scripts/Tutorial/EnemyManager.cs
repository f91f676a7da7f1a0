using System.Linq;
using UnityEngine;

/// <summary>
/// Drops falling enemies from the top of the screen: the tutorial's, into the left or right column, and a run's whale.
/// The enemies live under its child "FallingEnemy" (GameRoot/EnemyManager/FallingEnemy).
/// </summary>
public class EnemyManager : MonoBehaviour
{
    public static EnemyManager Instance;

    /// <summary>
    /// The enemies CreateEnemy drops, by index (ids of JsonData/WindowEnemys): 0 and 1 break on a helmet, 2 is cut by a katana.
    /// </summary>
    public string[] enemyIds = { "Bottle", "Brick", "Cat" };

    public Transform fallingEnemy;

    private JsonClasses.Enemys enemys;

    void Awake()
    {
        Instance = this;
        TextAsset textAsset = Resources.Load<TextAsset>("JsonData/WindowEnemys");
        enemys = JsonUtility.FromJson<JsonClasses.Enemys>(textAsset.text);
    }

    /// <summary>
    /// Drops the whale that a surprise box brought (BuildingController set GameConstants.Whale_petun_Param).
    /// </summary>
    void Update()
    {
        if (GameConstants.isWhale_petun)
        {
            GameConstants.isWhale_petun = false;
            Drop(GameConstants.Whale_petun_Param, 0f);
        }
    }

    /// <summary>
    /// Drops enemy number index in the left (side 1) or right (side 0) column; a speed of 0 keeps the data's speed.
    /// </summary>
    public void CreateEnemy(int index, int side, int speed = 0)
    {
        JsonClasses.EnemyParam enemyParam = enemys.enemysList.First(x => x.ID == enemyIds[index]);
        if (speed != 0)
        {
            enemyParam = JsonUtility.FromJson<JsonClasses.EnemyParam>(JsonUtility.ToJson(enemyParam));
            enemyParam.Speed = speed;
        }

        Drop(enemyParam, side == 1 ? -GameConstants.Player.X_Indent : GameConstants.Player.X_Indent);

        GameConstants.Tutorial.isEnemyOut = false;
    }

    private void Drop(JsonClasses.EnemyParam enemyParam, float x)
    {
        GameObject enemy = Instantiate(Resources.Load<GameObject>(enemyParam.PrefabPath), fallingEnemy);
        enemy.name = enemyParam.ID;
        enemy.transform.position = new Vector3(x, fallingEnemy.position.y, GameConstants.Game.UnityScreenMax);
        enemy.GetComponent<Enemy>().Initialize(enemyParam);
    }
}
