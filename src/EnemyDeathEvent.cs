/*
 * Event payload raised when an enemy dies, carrying that SEnemy.
 */
using UnityEngine;
using System;

public class EnemyDeathEvent : GameEvent
{
    public SEnemy enemy;

    public Type GetEventType()
    {
        return typeof(EnemyDeathEvent);
    }
}
