/*
 * Shows a fading popup with an item's localized name, description and stat icons, pinned to a
 * moving target transform. Open fills the texts and stats, places the popup on the target and
 * starts the fade-in. Update then steps alpha through the Opening, Open, Closing and Closed
 * states. LateUpdate keeps the popup on the target and starts a delayed Close once the target
 * drifts too far from where it was when opened. The alpha field persists between openings, so
 * reopening during a fade-out resumes from the current opacity.
 */
using System;

using Crutils;
using Crutils.Logging;

using UnityEngine;
using UnityEngine.UI;

using MivaNia.Util;
using MivaNia.Messages;

namespace MivaNia.Dungeon {
  public class ItemInfoPopup: DialogBase {
    private enum State {
      Opening,
      Open,
      Closing,
      Closed
    }

    /// <summary>
    /// Alpha change per second; at 4 a full fade takes 0.25 seconds.
    /// </summary>
    public float fadeSpeed = 4f;
    /// <summary>
    /// Distance in world units, compared on x and y only, that the target may move from its opening
    /// position before auto-close starts.
    /// </summary>
    public float closeThreshold = 60f;
    public float closeDelay = 0.5f;

    private State state;

    public Text caption;
    public Text description;
    public bool upperCaseCaption;
    public GameObject statHealth;
    public GameObject statStrength;
    public GameObject statAgility;
    public GameObject statBrains;
    public GameObject statEnergy;
    public GameObject statEffect;
    public GameObject statCooldown;
    public GameObject statRange;
    public GameObject statArmor;
    public GameObject statAmmo1;
    public GameObject statAmmo2;
    public GameObject statAmmo3;

    private float alpha;
    private CanvasGroup canvasGroup;

    private Transform targetTransform;
    private Vector3 initialTargetPosition;
    private Vector3 prevTargetPosition;
    /// <summary>
    /// Time.time when auto-close started, or negative while no auto-close is pending.
    /// </summary>
    private float closeTimer = -1f;

    public void Open(string itemId, Transform targetTransform, Vector3 initialTargetPosition) {
      if (upperCaseCaption) {
        caption.text = L10N.GetText(itemId).ToUpperInvariant();
      } else {
        caption.text = L10N.GetText(itemId);
      }
      description.text = L10N.GetText(itemId + ".desc");
      this.targetTransform = targetTransform;
      this.initialTargetPosition = initialTargetPosition;
      prevTargetPosition = targetTransform.position;
      transform.position = targetTransform.position;
      closeTimer = -1f;
      UpdateBounds();
      gameObject.SetActive(true);
      // Applies the alpha left over from any earlier fade before Update resumes fading in from it.
      canvasGroup.alpha = alpha;
      state = State.Opening;

      IItemConfig itemConfig = GameConfigHelper.FindItem(UnitySingleton<StageView>.Instance.CurrentStage.GameConfig, itemId);
      // Every stat is hidden first, then only positive values are shown, so stats from a previous
      // item never linger. The ammo rows are only hidden here.
      ClearStats();
      if (itemConfig.hp > 0) SetStat(statHealth, itemConfig.hp);
      if (itemConfig.strength > 0) SetStat(statStrength, itemConfig.strength, true);
      if (itemConfig.agility > 0) SetStat(statAgility, itemConfig.agility, true);
      if (itemConfig.brains > 0) SetStat(statBrains, itemConfig.brains, true);
      if (itemConfig.energy > 0) SetStat(statEnergy, itemConfig.energy);
      if (itemConfig.damage > 0) SetStat(statEffect, itemConfig.damage);
      if (itemConfig.armor > 0) SetStat(statArmor, itemConfig.armor);
      if (itemConfig.duration > 0) SetStat(statCooldown, itemConfig.duration);
      if (itemConfig.range > 0) SetStat(statRange, itemConfig.range);
    }

    private void UpdateBounds() {
      Vector2 anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
      Rect dialogsRect = UnitySingleton<Dialogs>.Instance.rectTransform.rect;
      // Scales the anchored position from Dialogs canvas units to screen pixels, e.g. x 100 on an
      // 800-wide canvas at 1600 screen pixels gives 200.
      SetBounds(new Vector3(anchoredPosition.x * Screen.width / dialogsRect.width, anchoredPosition.y * Screen.height / dialogsRect.height, 0));
    }

    private void ClearStats() {
      statHealth.SetActive(false);
      statStrength.SetActive(false);
      statAgility.SetActive(false);
      statBrains.SetActive(false);
      statEnergy.SetActive(false);
      statEffect.SetActive(false);
      statArmor.SetActive(false);
      statCooldown.SetActive(false);
      statRange.SetActive(false);
      statAmmo1.SetActive(false);
      statAmmo2.SetActive(false);
      statAmmo3.SetActive(false);
    }

    private void SetStat(GameObject statObj, int value, bool displayPlus = false) {
      statObj.SetActive(true);
      // Values that are zero or above get a "+" when displayPlus is set, e.g. strength 3 shows
      // "+3".
      statObj.transform.FindChild("Icon/Value").GetComponent<Text>().text = (displayPlus && value >= 0 ? "+" : string.Empty) + value;
    }

    public void Close() {
      if (state == State.Closed) return;
      // A popup still fading in switches straight to fading out from its current alpha.
      state = State.Closing;
    }

    private void Awake() {
      canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update() {
      switch (state) {
      case State.Opening:
        alpha += fadeSpeed * Time.deltaTime;
        if (alpha >= 1) {
          alpha = 1;
          state = State.Open;
        }
        canvasGroup.alpha = alpha;
        break;
      case State.Closing:
        alpha -= fadeSpeed * Time.deltaTime;
        if (alpha <= 0) {
          alpha = 0;
          state = State.Closed;
          gameObject.SetActive(false);
        }
        canvasGroup.alpha = alpha;
        break;
      }
    }

    private void LateUpdate() {
      if (targetTransform != null && targetTransform.position != prevTargetPosition) {
        prevTargetPosition = targetTransform.position;
        transform.position = prevTargetPosition;
        UpdateBounds();

        if (state == State.Open && closeTimer < 0f) {
          // Squared distance avoids a square root, e.g. a move of (40, 50) gives 4100, which
          // exceeds 60² = 3600 and starts the timer.
          float diff = (new Vector2(prevTargetPosition.x - initialTargetPosition.x, prevTargetPosition.y - initialTargetPosition.y)).sqrMagnitude;
          if (diff > closeThreshold * closeThreshold) {
            closeTimer = Time.time;
          }
        }
      }
      // Closes only after the target has stayed far away for closeDelay seconds; movement during
      // Opening never starts the timer.
      if (state == State.Open && closeTimer >= 0f && Time.time - closeTimer > closeDelay) {
        Close();
      }
    }
  } // ItemInfoPopup
} // MivaNia.Dungeon
