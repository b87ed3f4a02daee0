/*
 * Spawns pooled GetEffect floaters over world points seen by stageCam, tracks each one, and
 * returns it to the pool once it stops running. Descriptions are looked up by GetIcon from the
 * serialized effects array, which Awake indexes. Each frame, LateUpdate first re-projects the live
 * floaters if the camera moved, then recycles the finished ones.
 */
using TorvaRio.Math;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;
using MivaNia.Util;

namespace MivaNia.Dungeon {
	public class GetEffects : UnitySingleton<GetEffects> {
		public GetEffectDescription[] effects;
		Dictionary<GetIcon,GetEffectDescription> fxDict;

		public GameObject getEffectPrefab;
		public Camera stageCam;

		RectTransform rectTransform;
		Vector3 stageCamPrevPos;

		public struct S {
			public RectTransform rt;
			public GetEffect getEffect;
			public Vector3 worldPos;
		}

		List<S> spawnedEffects = new List<S>();

		public static bool IsAmmo(GetIcon icon) {
			switch (icon) {
				case GetIcon.Ammo1:
				case GetIcon.Arrow1:
				case GetIcon.Arrow2:
					return true;
				default:
					return false;
			}
		}

		void Awake() {
			rectTransform = GetComponent<RectTransform>();

			stageCamPrevPos = stageCam.transform.position;

			fxDict = new Dictionary<GetIcon, GetEffectDescription>();
			foreach (var fx in effects) {
				// A duplicate id is only logged, and the later entry overwrites the earlier one.
				if (fxDict.ContainsKey(fx.id)) {
					Debug.LogError("GetEffects.effects already contains "+fx.id+".");
				}
				
				fxDict[fx.id] = fx;
			}
		}

		public GetEffectDescription GetDescription(GetIcon icon) {
			return fxDict[icon];
		}

		public void Spawn(Vector3 worldPos, GetIcon icon, int amount, bool displayPlus=true, bool critical=false, float delay=0) {
			if (!fxDict.ContainsKey(icon)) {
				Debug.LogError("GetEffects.effects: not found: "+icon);
				return;
			}

			var vp = stageCam.WorldToViewportPoint(worldPos);
			var obj = UnitySingleton<ObjectPool>.Instance.RequestObject(getEffectPrefab);
			obj.SetActive(true);
			obj.transform.SetParent(rectTransform);
			var rt = obj.GetComponent<RectTransform>();
			rt.localScale = Vector3.one;
			// Viewport coordinates run 0..1, so scaling by this rect's size places the floater
			// over the world point relative to the rect's anchors. z is then zeroed.
			rt.anchoredPosition = new Vector2(vp.x*rectTransform.rect.width, vp.y*rectTransform.rect.height);
			rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, 0);

			int size = 0;
			// Only damage icons grow. An |amount| of 10 or more picks root 2, and 5 to 9 picks
			// root 1, so -7 gives 1. Every other icon uses root 0.
			if (icon == GetIcon.HPNegative || icon == GetIcon.MonsterDamage) {
				if (Math.Abs(amount) >= 10) {
					size = 2;
				} else if (Math.Abs(amount) >= 5) {
					size = 1;
				}
			}

			// For example, 5 gives "+5" and -3 gives "-3". The critical prefix is added last, so
			// it comes before the ammo one.
			string str = (!displayPlus || amount < 0) ? ""+amount : "+"+amount;
			if (IsAmmo(icon)) {
				str = L10N.GetText("floater.ammo")+" "+str;
			}
			if (critical) {
				str = L10N.GetText("floater.critical")+" "+str;
			}
			var ge = obj.GetComponent<GetEffect>();
			ge.Reset(fxDict[icon], str, delay, size);

			spawnedEffects.Add(new S() {
				rt = rt,
				worldPos = worldPos,
				getEffect = ge
			});
		}

		void LateUpdate() {
			var p = stageCam.transform.position;
			// Positions are refreshed only when the camera's position changes. Rotation or
			// projection changes are not checked.
			if (stageCamPrevPos != p) {
				stageCamPrevPos = p;
				for (int i = 0; i < spawnedEffects.Count; i++) {
					var vp = stageCam.WorldToViewportPoint(spawnedEffects[i].worldPos);
					spawnedEffects[i].rt.anchoredPosition = new Vector2(vp.x*rectTransform.rect.width, vp.y*rectTransform.rect.height);
				}
			}

			for (int i = 0; i < spawnedEffects.Count; i++) {
				if (!spawnedEffects[i].getEffect.IsRunning) {
					UnitySingleton<ObjectPool>.Instance.ReturnObject(spawnedEffects[i].getEffect.gameObject);
					spawnedEffects.RemoveAt(i);
					// Steps back after RemoveAt so the element shifted into index i is not
					// skipped.
					i--;
				}
			}
		}
	}
}
