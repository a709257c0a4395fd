// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems): texts, images and the canvas
// scaler hold what the game sets, and the event system holds the button that the last tap selected.
// Nothing is drawn; the host prints the shown texts.
namespace UnityEngine.UI {
	public class Graphic : Component {
		public Color color;
	}

	public class Text : Graphic {
		public string text = "";
		public int fontSize = 14;
	}

	public class RawImage : Graphic {
	}

	public class CanvasScaler : Component {
		public float matchWidthOrHeight;
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem {
		public static EventSystem current { get; } = new EventSystem ();

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject (GameObject selected) {
			currentSelectedGameObject = selected;
		}
	}
}

// Named only by using lines in the scripts.
namespace UnityEngine.SceneManagement {
}

namespace UnityEngine.Purchasing {
}
