using UnityEngine;

namespace PrineVia
{
	/// <summary>
	/// Put on a grabbable object to choose how a grabby hand holds it; the hand hands the grab and
	/// release over to it instead of its default interaction.
	/// </summary>
	public class TBTouchyObject : MonoBehaviour
	{
		public TBTouchyAttachType attachType = TBTouchyAttachType.Fixed;
		public bool hideHandModel = true;

		protected TBGrabbyHand _hand;

		public virtual void SetHand(TBGrabbyHand hand)
		{
			_hand = hand;
		}

		public virtual void OnGrab()
		{
			_hand.PlayPickupSound();
			_hand.AttachTouchyTransform(true, attachType);
			if (hideHandModel)
				_hand.HideHandModel(true);
		}

		public virtual void OnRelease()
		{
			_hand.AttachTouchyTransform(false, attachType);
			_hand.HideHandModel(false);
			SendMessage("OnTBGrabbyHandRelease", SendMessageOptions.DontRequireReceiver);
			_hand.ClearTouchyObjectReferences();
			_hand = null;
		}
	}
}
