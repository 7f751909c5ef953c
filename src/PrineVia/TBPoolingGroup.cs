using System.Collections.Generic;
using UnityEngine;

namespace PrineVia
{
	/// <summary>
	/// A named set of PoolBoss items registered together by PoolingManager.
	/// </summary>
	public class TBPoolingGroup : ScriptableObject
	{
		public List<PoolBossItem> poolItems = new List<PoolBossItem>();
	}
}
