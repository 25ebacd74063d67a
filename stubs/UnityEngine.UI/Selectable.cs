// Stand-in for the engine's UI Selectable: the base of the controls (interactable, navigation, selection).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [UnityEngine.PlaceholderDefault(typeof(Button))]
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool _interactable = true;

        [SerializeField]
        private Navigation _navigation;

        [SerializeField]
        private SpriteState _spriteState;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public Navigation navigation
        {
            get { return _navigation; }
            set { _navigation = value; }
        }

        public SpriteState spriteState
        {
            get { return _spriteState; }
            set { _spriteState = value; }
        }

        public virtual void Select()
        {
            if (EventSystem.current == null)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // Explicit navigation names the neighbour; automatic navigation searches the layout,
        // which the stand-in does not have, so it finds none.
        public virtual Selectable FindSelectableOnUp()
        {
            return _navigation.mode == Navigation.Mode.Explicit ? _navigation.selectOnUp : null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            return _navigation.mode == Navigation.Mode.Explicit ? _navigation.selectOnDown : null;
        }

        // The engine's check before a click acts; the stand-in has no canvas groups.
        public virtual bool IsInteractable()
        {
            return _interactable;
        }
    }
}
