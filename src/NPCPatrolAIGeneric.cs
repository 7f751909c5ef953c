/*
 * A patrol AI subclass that adds no members of its own.
 */
using UnityEngine;


public class NPCPatrolAIGeneric : NPCPatrolAI {

}
