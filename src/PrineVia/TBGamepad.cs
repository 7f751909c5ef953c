/*
 * Reads gamepad input through a single Rewired player by turning each TBInputType into an integer
 * action ID. It then asks the player whether that action went down, came up, is held, or what its
 * axis value is. SetPlayer has to be called first, because every query except one for
 * TBInputType.None goes through the stored player. None is answered locally with false or 0.
 */
using UnityEngine;
using Rewired;

namespace PrineVia
{
	public static class TBGamepad
	{

		//--- Class Variables ---//
		public static string deviceName;

		private static Rewired.Player player;


		//--- Class Public Methods ---//
		public static bool ButtonWasPressed(TBInputType type) 
		{ 
			if (type == TBInputType.None)
				return false;

			return player.GetButtonDown(GetButtonID(type));
		}

		public static bool ButtonWasReleased(TBInputType type) 
		{ 
			if (type == TBInputType.None)
				return false;

			return player.GetButtonUp(GetButtonID(type));
		}

		public static bool ButtonIsHeld(TBInputType type) 
		{ 
			if (type == TBInputType.None)
				return false;

			return player.GetButton(GetButtonID(type));
		}

		public static float GetAxis(TBInputType type) 
		{ 
			if (type == TBInputType.None)
				return 0f;

			return player.GetAxis(GetButtonID(type));
		}

		/// <summary>
		/// Buttons and axes share one ID table. For example, DPadUp gives 16, which
		/// ButtonWasPressed passes to player.GetButtonDown.
		/// </summary>
		private static int GetButtonID(TBInputType type)
		{
			switch (type)
			{
				case TBInputType.Action1:
					return 0;
				case TBInputType.Action2:
					return 1;
				case TBInputType.Action3:
					return 2;
				case TBInputType.Action4:
					return 3;
				case TBInputType.DPadLeft:
					return 18;
				case TBInputType.DPadDown:
					return 17;
				case TBInputType.DPadRight:
					return 19;
				case TBInputType.DPadUp:
					return 16;
				case TBInputType.RightBumper:
					return 9;
				case TBInputType.LeftBumper:
					return 8;
				case TBInputType.RightTrigger:
					return 11;
				case TBInputType.LeftTrigger:
					return 10;
				case TBInputType.LeftStickButton:
					return 12;
				case TBInputType.RightStickButton:
					return 13;
				case TBInputType.Start:
					return 14;
				case TBInputType.Select:
					return 15;
				case TBInputType.LeftStickX:
					return 4;
				case TBInputType.LeftStickY:
					return 5;
				case TBInputType.RightStickX:
					return 6;
				case TBInputType.RightStickY:
					return 7;
				default:
					// Unmapped types are logged and still yield 99, which the caller passes to
					// Rewired as if it were an action ID.
					Debug.LogError("Can't handle " + type + " as a button!");
					return 99;
			}
		}

		public static void SetPlayer(int id)
		{
			player = ReInput.players.GetPlayer(id);
		}
	}
}
