/*
 * A wander AI subclass that adds no members of its own.
 */
using UnityEngine;


public class NPCWanderAIGeneric : NPCWanderAI {

}
