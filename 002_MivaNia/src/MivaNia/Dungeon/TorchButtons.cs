using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{
	// Shown when actors are in range of torches
	// Lets them grab and return torches by making use of the Grab and Return buttons
	public class TorchButtons : MonoBehaviour
	{
	    #region Editor fields
		// Return and grab torch buttons for all 4 directions
		public Button grabSouth;
		public Button grabNorth;
		public Button grabWest;
		public Button grabEast;
		public Button returnSouth;
		public Button returnNorth;
		public Button returnWest;
		public Button returnEast;
		#endregion
		#region Callback Setup
		// Because the actors end up not existing between room renders, and it is too messy to track them this way, we just provide callbacks here
		public void SetGrabCallback(System.Action<Direction> callback)
		{
			// Each lambda passes its own fixed direction, so one callback serves all four buttons.
			grabSouth.onClick.AddListener(()=> callback(Direction.S));
			grabNorth.onClick.AddListener(()=> callback(Direction.N));
			grabWest.onClick.AddListener(()=> callback(Direction.W));
			grabEast.onClick.AddListener(()=> callback(Direction.E));
		}
		public void SetReturnCallback(System.Action<Direction> callback)
		{
			returnSouth.onClick.AddListener(()=> callback(Direction.S));
			returnNorth.onClick.AddListener(()=> callback(Direction.N));
			returnWest.onClick.AddListener(()=> callback(Direction.W));
			returnEast.onClick.AddListener(()=> callback(Direction.E));
		}
		#endregion

		/// <summary>
		/// Hides both grab and return buttons by deactivating the whole panel.
		/// </summary>
		public void HideAll()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows only the grab button for the given direction and hides every return button.
		/// </summary>
		public void DisplayGrab(Direction dir)
		{
			gameObject.SetActive(true);
			grabSouth.gameObject.SetActive(dir == Direction.S);
			grabNorth.gameObject.SetActive(dir == Direction.N);
			grabWest.gameObject.SetActive(dir == Direction.W);
			grabEast.gameObject.SetActive(dir == Direction.E);
			returnSouth.gameObject.SetActive(false);
			returnNorth.gameObject.SetActive(false);
			returnWest.gameObject.SetActive(false);
			returnEast.gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows only the return button for the given direction and hides every grab button.
		/// </summary>
		public void DisplayReturn(Direction dir)
		{
			gameObject.SetActive(true);
			grabSouth.gameObject.SetActive(false);
			grabNorth.gameObject.SetActive(false);
			grabWest.gameObject.SetActive(false);
			grabEast.gameObject.SetActive(false);
			returnSouth.gameObject.SetActive(dir == Direction.S);
			returnNorth.gameObject.SetActive(dir == Direction.N);
			returnWest.gameObject.SetActive(dir == Direction.W);
			returnEast.gameObject.SetActive(dir == Direction.E);
		}

		// Testing functions
		public bool IsGrabActive { get { return gameObject.activeSelf && (grabSouth.gameObject.activeSelf || grabNorth.gameObject.activeSelf || grabWest.gameObject.activeSelf || grabEast.gameObject.activeSelf); } }
		public bool IsReturnActive { get { return gameObject.activeSelf && (returnSouth.gameObject.activeSelf || returnNorth.gameObject.activeSelf || returnWest.gameObject.activeSelf || returnEast.gameObject.activeSelf); } }
	}
}
