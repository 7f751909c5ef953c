/*
 * Adds nothing to NPCFollowAI and behaves the same under its own type name.
 */
using UnityEngine;
using PrineVia;

public class NPCFollowAIGeneric : NPCFollowAI
{
}
