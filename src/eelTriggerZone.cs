/*
 * Starts the linked EnemyAttack whenever any collider enters this trigger, without checking its
 * tag.
 */
using UnityEngine;

public class eelTriggerZone : MonoBehaviour
{
    public EnemyAttack enemyAttack;

    private void OnTriggerEnter(Collider other)
    {
        enemyAttack.StartTheAttack();
    }
}
