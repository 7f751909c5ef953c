// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current selection, and each frame the
// update of the first enabled input module on its object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        public static EventSystem current
        {
            get { m_EventSystems.RemoveAll(e => e == null); return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
            set
            {
                int i = m_EventSystems.IndexOf(value);
                if (i > 0) { m_EventSystems.RemoveAt(i); m_EventSystems.Insert(0, value); }
            }
        }

        public GameObject firstSelectedGameObject;
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }
        public BaseInputModule currentInputModule { get; private set; }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            m_SelectionGuard = false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return currentInputModule != null && currentInputModule.IsPointerOverGameObject(pointerId);
        }

        protected override void Start()
        {
            if (firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
        }

        protected override void OnEnable() { m_EventSystems.Add(this); }

        protected override void OnDisable()
        {
            if (currentInputModule != null) { currentInputModule.DeactivateModule(); currentInputModule = null; }
            m_EventSystems.Remove(this);
        }

        protected virtual void Update()
        {
            if (current != this) return;
            BaseInputModule module = null;
            // Picks the first active, supported module; Unity's EventSystem prefers one whose
            // ShouldActivateModule is true, which this stub never calls.
            foreach (var m in GetComponents<BaseInputModule>())
                if (m.IsActive() && m.IsModuleSupported()) { m.UpdateModule(); if (module == null) module = m; }
            if (module != currentInputModule)
            {
                if (currentInputModule != null) currentInputModule.DeactivateModule();
                currentInputModule = module;
                if (module != null) module.ActivateModule();
            }
            // Process runs even in the frame the module changed; Unity's EventSystem skips Process
            // in that frame.
            if (currentInputModule != null) currentInputModule.Process();
        }
    }
}
