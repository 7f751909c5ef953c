/*
 * Keeps a one-way list of links to other TBLinkedObject components. The list is created in Awake,
 * so calls must come after Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrineVia
{
	public class TBLinkedObject : MonoBehaviour 
	{
		//--- Class Variables ---//
		public List<TBLinkedObject> linkedObjects;


		//--- Class Methods ---//
		protected void Awake()
		{
			linkedObjects = new List<TBLinkedObject>();
		}

		public virtual void AddLinkedObject(TBLinkedObject o)
		{
			// Duplicates are allowed. RemoveLinkedObject drops only the first match, and adding
			// here does not add a link back.
			linkedObjects.Add(o);
		}

		public virtual void RemoveLinkedObject(TBLinkedObject o)
		{
			linkedObjects.Remove(o);
		}

		//--- Accessors ---//
		public virtual bool HasLinkedObject(TBLinkedObject o)
		{
			if (linkedObjects.Count > 0)
				return linkedObjects.Contains(o);
			else
				return false;
		}

		public virtual int GetNumLinkedObjects()
		{
			return linkedObjects.Count;
		}
	}
}
