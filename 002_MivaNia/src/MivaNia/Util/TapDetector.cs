/*
 * Reports a tap when a touch ends after a touch began, possibly in an earlier frame. Each reported
 * tap clears the flag, so one begin yields at most one tap.
 */
using UnityEngine;

namespace MivaNia.Util {
	public class TapDetector {

		bool touchDown;

		public bool DetectTap () {
			foreach (var t in Input.touches) {
				
				if (t.phase == TouchPhase.Began) {
					touchDown = true;
				}
				
				// Stops scanning at the first ended touch of the frame, whether or not it counts
				// as a tap.
				if (t.phase == TouchPhase.Ended) {
					if (touchEnded()) {
						return true;
					}
					break;
				}
				
			}
			
			return false;
		}

		bool touchEnded () {
			if (touchDown) {
				touchDown = false;
				return true;
			} else {
				return false;
			}
		}
	}
}
