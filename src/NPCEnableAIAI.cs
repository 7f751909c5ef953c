/*
 * Once waiting ends, enables each assigned AI that is set and can disable itself; blocked and
 * reached events do nothing.
 */
using UnityEngine;
using PrineVia;

/// <summary>
/// Enables another NPC's AI
/// </summary>
public class NPCEnableAIAI : BaseNPCAI
{
	public BaseNPCAI[] AI;
	public bool disableSelf;

	public override void Run()
	{
		if(Waiting())
			return;

		for(int i = 0; i < AI.Length; ++i)
		{
			if(AI[i])
				AI[i].Enable();
		}

		if(disableSelf)
			Disable();
	}

	public override void Blocked()
	{
	}


	public override void DestinationReached()
	{
	}
}
