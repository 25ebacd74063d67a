// Stand-in for the engine's EventSystem: the scene's one event system and its selected object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        // Stays null unless set: the scene names none that the code reads.
        [SerializeField, UnityEngine.NoPlaceholderFill]
        private GameObject _firstSelected;

        private GameObject _currentSelected;

        // The scene always holds an event system; when none is live, the active one is taken,
        // or one is made as a scene object.
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    _current = Engine.FindActive<EventSystem>();
                }
                if (_current == null)
                {
                    _current = Engine.CreateSceneObject("EventSystem").AddComponent<EventSystem>();
                }
                return _current;
            }
            set { _current = value; }
        }

        public GameObject firstSelectedGameObject
        {
            get { return _firstSelected; }
            set { _firstSelected = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _currentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            _currentSelected = selected;
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            _currentSelected = selected;
        }
    }
}
