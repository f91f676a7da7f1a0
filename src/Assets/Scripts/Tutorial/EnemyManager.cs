using System.Linq;
using UnityEngine;

/// <summary>
/// Drops the tutorial's falling enemies from the top of the screen into the left or right column.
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
    /// Drops enemy number index in the left (side 1) or right (side 0) column; a speed of 0 keeps the data's speed.
    /// </summary>
    public void CreateEnemy(int index, int side, int speed = default)
    {
        JsonClasses.EnemyParam enemyParam = enemys.enemysList.First(x => x.ID == enemyIds[index]);
        if (speed != 0)
        {
            enemyParam = JsonUtility.FromJson<JsonClasses.EnemyParam>(JsonUtility.ToJson(enemyParam));
            enemyParam.Speed = speed;
        }

        GameObject enemy = Instantiate(Resources.Load<GameObject>(enemyParam.PrefabPath), fallingEnemy);
        enemy.name = enemyParam.ID;
        enemy.transform.position = new Vector3(side == 1 ? -GameConstants.Player.X_Indent : GameConstants.Player.X_Indent,
            fallingEnemy.position.y, GameConstants.Game.UnityScreenMax);
        enemy.GetComponent<Enemy>().Initialize(enemyParam);

        GameConstants.Tutorial.isEnemyOut = false;
    }
}
