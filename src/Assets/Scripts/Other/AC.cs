/*
 * Spins the first child of this object every physics step. When a trigger collider enters whose
 * name equals an ID in the enemy parameters' Blood list, it swaps that child's sprite for
 * BloodFan. Initialize must supply the parameters first, or collisions change nothing.
 */
using System;
using UnityEngine;

public class AC : MonoBehaviour {
  
    public Sprite BloodFan;
    public float RotationSpeed = 10.0f;
    
    private JsonClasses.EnemyParam enemyParam;
    
    public void Initialize(JsonClasses.EnemyParam enemyParam)
    {
        this.enemyParam = enemyParam;
    }
    
    void FixedUpdate()
    {
        transform.GetChild(0).transform.Rotate(new Vector3(0 , 0 , RotationSpeed));   
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (enemyParam != null 
            && enemyParam.Blood != null)
        {
            foreach (var damage in enemyParam.Blood)
            {
                if (collider.gameObject.name.Equals(damage.ID))
                {
                    SetFanBlood();
                }
            }
        }
    }

    void SetFanBlood()
    {
        transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = BloodFan;
    }
}
