/*
 * A singleton dialog shown and hidden by activating its game object. Show stores an optional
 * callback that Hide runs after deactivating. Awake centers the dialog and hides it at once, which
 * runs no callback because none is stored yet.
 */
using UnityEngine;

namespace MivaNia.Util
{
	public class MaintenanceModeDialog : MonoBehaviour
	{
	
		public static MaintenanceModeDialog Instance { get; private set; }

		System.Action onHideDelegate;

	void Awake()
	{
		Instance = this;		
		
		RectTransform rtransform = gameObject.transform as RectTransform;
		rtransform.anchoredPosition = new Vector2(0, 0);
			
			Hide ();
	}

		
		public void Show (System.Action whenHidden = null)
		{
			onHideDelegate = whenHidden;
			gameObject.SetActive (true);
		}

		public void Hide ()
		{
			gameObject.SetActive (false);
			// The callback is not cleared after it runs, so a second Hide without a new Show calls
			// it again.
			if (onHideDelegate != null)
				onHideDelegate ();
		}
	}
}
