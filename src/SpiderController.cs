/*
 * An EnemyController with nothing added, so it moves exactly like its base.
 */
using UnityEngine;

public class SpiderController : EnemyController 
{
}
