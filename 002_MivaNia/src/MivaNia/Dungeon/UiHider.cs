/*
 * Toggles a UI subtree between invisible and visible by setting the alpha of every CanvasRenderer
 * beneath it, recording the state in IsHidden.
 */
using UnityEngine;

namespace MivaNia.Dungeon
{
    public class UiHider : MonoBehaviour
    {
        public bool IsHidden { get; private set; }

        public void HideUi()
        {
            IsHidden = true;
            // The objects stay active and keep their layout; only their drawn alpha changes.
            foreach (var canvasRenderer in GetComponentsInChildren<CanvasRenderer>()) canvasRenderer.SetAlpha(0.0f);
        }

        public void ShowUI()
        {
            IsHidden = false;
            foreach (var canvasRenderer in GetComponentsInChildren<CanvasRenderer>()) canvasRenderer.SetAlpha(1.0f);
        }
    }
}
