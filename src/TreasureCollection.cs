using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineVia;

/// <summary>
/// The viewer of the collected treasures. Every treasure of the roster whose level is marked
/// collected in the session sits on a shelf slot; swiping the touchpad brings the next or previous
/// one to the view point and enables its behaviours.
/// </summary>
public class TreasureCollection : MonoBehaviour
{
	public static TreasureCollection instance;

	public Transform[] shelfSlots;
	public Transform viewPoint;
	public TextMesh tooltipText;
	public float transitionTime = 0.5f;

	private List<TreasureModel> _models = new List<TreasureModel>();
	private int _selectedIndex = -1;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void OnEnable()
	{
		if (TBDaydreamController.instance != null)
		{
			TBDaydreamController.instance.OnSwipe += OnSwipe;
		}
	}

	void OnDisable()
	{
		if (TBDaydreamController.instance != null)
		{
			TBDaydreamController.instance.OnSwipe -= OnSwipe;
		}
	}

	IEnumerator Start()
	{
		TreasureRoster.TreasurePairs[] pairs = TreasureRoster.GetTreasurePairs();
		for (int i = 0; i < pairs.Length; i++)
		{
			if (pairs[i].treasure == TreasureRoster.TreasureType.None || !SessionManager.instance.GetTreasureCollected(pairs[i].targetScene))
			{
				continue;
			}
			TreasureModel model = TreasureRoster.LoadTreasure(pairs[i].treasure, true);
			if (model != null)
			{
				model.transform.SetParent(shelfSlots[_models.Count], false);
				_models.Add(model);
			}
		}

		// The models get their first frame as they would in a scene (the first one already selected,
		// as a behaviour's Update may ask for it) before their behaviours are switched off; only the
		// selected treasure's stay on.
		if (_models.Count > 0)
		{
			SelectTreasure(0);
		}
		yield return null;
		for (int i = 0; i < _models.Count; i++)
		{
			SetBehaviorsEnabled(_models[i], false);
		}
		if (_models.Count > 0)
		{
			SelectTreasure(0);
		}
	}

	void OnSwipe(TBTouchpadSwipe swipe)
	{
		if (_models.Count == 0)
		{
			return;
		}
		int step = swipe == TBTouchpadSwipe.Right ? 1 : -1;
		SelectTreasure((_selectedIndex + step + _models.Count) % _models.Count);
	}

	/// <summary>
	/// Puts the current treasure back on its shelf slot and brings the given one to the view point.
	/// </summary>
	public void SelectTreasure(int index)
	{
		if (_selectedIndex >= 0)
		{
			SetBehaviorsEnabled(_models[_selectedIndex], false);
			_models[_selectedIndex].TransitionTo(shelfSlots[_selectedIndex], transitionTime);
		}
		SetTreasureBehaviorTooltip(string.Empty);
		_selectedIndex = index;
		_models[index].TransitionTo(viewPoint, transitionTime);
		SetBehaviorsEnabled(_models[index], true);
	}

	void SetBehaviorsEnabled(TreasureModel model, bool on)
	{
		TreasureBehavior[] behaviors = model.GetComponentsInChildren<TreasureBehavior>(true);
		for (int i = 0; i < behaviors.Length; i++)
		{
			behaviors[i].enabled = on;
		}
	}

	public TreasureModel GetSelectedModel()
	{
		return _selectedIndex >= 0 ? _models[_selectedIndex] : null;
	}

	public void SetTreasureBehaviorTooltip(string tooltip)
	{
		tooltipText.text = tooltip;
	}
}
