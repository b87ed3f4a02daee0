/*
 * Presents one dungeon stage on screen and turns the player's input into queued hero actions. A
 * StageEnteredEvent supplies the Dungeon and Stage, and the view then builds pooled animator
 * objects for every actor, item and door. StageExitedEvent returns those objects to the pool and
 * clears the references. Touch, drag, dock, dialog and keyboard input all pass through
 * SetHeroAction, which only stores the hero's next action on the stage. The stage reports what
 * happened through the HandleEvent overloads, which drive animators, visibility layers, console
 * text, HUD, sounds, tutorials and analytics. Most handlers index stage and the animator
 * dictionaries without null checks, so they work only between stage entry and exit; dungeon state
 * is compressed into PlayerPrefs either at once or in batches flushed from Update.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using DarkTonic.MasterAudio;
using MivaNia.Messages;
using MivaNia.Engine;
using MivaNia.Network;
using MivaNia.MetaGame;
using MivaNia.Util;
using TorvaRio.Math;
using TorvaRio.Debug;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// The attribute makes Unity add a StageInputController next to this component, so the
	/// GetComponent call in Awake finds one.
	/// </summary>
	[RequireComponent (typeof(StageInputController))]
	public class StageView : UnitySingleton<StageView>, IGameEventHandler
	{
		/// <summary>
		/// Minimum number of seconds between repeated moves while a direction key is held; Update
		/// compares Time.time minus lastKeyMovement with it, and holding Shift skips the wait. At
		/// 0.2 a held key gives about five steps per second.
		/// </summary>
		public float keyMovementDelay = 0.2f;

		/// <summary>
		/// Selects the analytics funnel for the current stage. InitFTUE sets it on stage entry, and
		/// TrackFTUE reads it to choose the event prefix; None means nothing is sent.
		/// </summary>
		private FTUE ftue;
		/// <summary>
		/// Makes the hold_to_move analytics event fire at most once per stage entry. InitFTUE
		/// presets it to true when ftue is None, so that no event is attempted at all.
		/// </summary>
		private bool ftueHoldToMoveEventSent = false;

		/// <summary>
		/// Creates the logger on first use, named after the declaring type found through
		/// reflection, and caches it in _log for later calls.
		/// </summary>
		private static TorvaRio.Debug.ILogger log
		{
			get
			{
				if (_log == null)
					_log = Dbg.GetLogger (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
				return _log;
			}
		}
		private static TorvaRio.Debug.ILogger _log;

		/// <summary>
		/// Scene references set in the Inspector. camCtl follows the hero's transform, and cam
		/// turns screen positions from taps and drags into world coordinates, which are floored to
		/// tile indices.
		/// </summary>
		public CameraController	camCtl;
		public Camera			cam;
		public MapView			mapView;
		public VisibilityLayer	visibilityLayer;
		public VisibilityLayer2	visibilityLayer2;
		public Flares			flares;
		/// <summary>
		/// throwTrajectory previews where a dragged item would land. rangedTrajectory is drawn
		/// while the actor info dialog shows a monster the hero can shoot, and the dialog's close
		/// handler resets it.
		/// </summary>
		public Trajectory		throwTrajectory;
		public Trajectory		rangedTrajectory;

		/// <summary>
		/// Parents for pooled instances. OnDisable returns every child of effectsRoot to the pool,
		/// which clears leftover explosions, projectiles and other effects when the view is
		/// deactivated.
		/// </summary>
		public Transform		actorsRoot;
		public Transform		itemsRoot;
		public Transform		effectsRoot;
		public Transform		doorsRoot;
		/// <summary>
		/// Prefabs requested from ObjectPool. CreateActorInstance uses bossPrefab instead of
		/// actorPrefab for actors whose IsBoss is set.
		/// </summary>
		public GameObject		actorPrefab;
		public GameObject		bossPrefab;
		/// <summary>
		/// CreateDoorInstance picks the vertical prefab for doors facing north or south and the
		/// left prefab for all others; doors facing east use the left prefab mirrored.
		/// </summary>
		public GameObject		doorVerticalPrefab;
		public GameObject		doorLeftPrefab;
		public GameObject		bombExplosionPrefab;
		public GameObject		smokeBombPrefab;
		/// <summary>
		/// Spawned when an actor's death animation completes. It bursts the actor's sprite sheet
		/// away from the killer, using the direction computed in ActorDied.
		/// </summary>
		public GameObject		pixelEffectPrefab;
		public TileSet2			tileSprites;
		/// <summary>
		/// Awake replaces this with a copy, and tileMaterialDark is a second copy with _Darken set.
		/// Texture and flag changes therefore stay off the shared asset and off each other.
		/// </summary>
		public Material			tileMaterial;
		Material				tileMaterialDark;
		public Material			actorMaterial;
		public Material			ghostMaterial;
		public Material			itemMaterial;
		public Material			doorMaterial;
		/// <summary>
		/// Inspector list of ammo visuals. Awake indexes it by ammoType into ammoDescDict, and
		/// GetAmmoDesc returns its first element whenever a type has no entry.
		/// </summary>
		public AmmoDescription[]
		ammoDescriptions;
		Dictionary<AmmoType, AmmoDescription>
		ammoDescDict;
		public GameObject		projectilePrefab1;
		public GameObject		projectilePrefab2;
		public GameObject		projectilePrefab3;
		/// <summary>
		/// Flies from a monster killed by the hero to the hero's position. The monster-killed
		/// tutorial opens only when this projectile arrives.
		/// </summary>
		public GameObject		harvestedSoulPrefab;
		/// <summary>
		/// Successful or deflected spells cast at an actor use the fireball prefab when the spell's
		/// speciality is fireball and the spell prefab otherwise. Thrown items and items used on a
		/// distant actor use the thrown-item prefab.
		/// </summary>
		public GameObject		projectileFireballPrefab;
		public GameObject		projectileSpellPrefab;
		public GameObject		projectileThrownItemPrefab;

		/// <summary>
		/// Area textures taken from the AreaGraphicsSet on stage entry. UpdateTileMaterials binds
		/// them to both tile materials as _SpriteSheet and _LightMask.
		/// </summary>
		Texture2D				tileSheet;
		Texture2D				tileLightingMask;
		/// <summary>
		/// Exposed to every shader as _FlareBuf. LateUpdate supplies _FlareCoordMul, which scales
		/// screen coordinates into this buffer.
		/// </summary>
		public RenderTexture	flareBuffer;

		public GameObject		itemPrefab;
		/// <summary>
		/// Instantiated only on final stages, at the map's end position. It is shown when the stage
		/// has no living boss, and UpdateVisibility additionally requires the hero to see the end
		/// tile.
		/// </summary>
		public GameObject		elevatorBeamPrefab;
		public GameObject		itemBreakAnimPrefab;
		/// <summary>
		/// Played at a trap's tile when the trap damages the hero.
		/// </summary>
		public GameObject		trapDamagePrefab;

		/// <summary>
		/// Cast feedback played at the caster's tile. The fail prefab is used for
		/// SpellCastResult.Fail, and the other prefab for success and for deflection.
		/// </summary>
		public GameObject		spellFailAnimPrefab;
		public GameObject		spellSuccessOrDeflectAnimPrefab;

		public Dock				dock;

		/// <summary>
		/// Finish-stage button. RefreshOnScreenButtons shows it only while the stage can finish and
		/// the hero is alive and not camping. On the final stage it hides the icon and uses the
		/// final-stage text.
		/// </summary>
		public Button			goDownButton;
		public Text				goDownButtonText;
		public GameObject		goDownButtonIcon;
		public TorchButtons		torchButtons;
		public TopHUD			topHud;
		public TopHUDWhenCamping
								topHudWhenCamping;

		/// <summary>
		/// Disabled for stage-complete and dungeon-complete stage types and while the death screen
		/// is up. The death screen's OnHidden handler enables it again.
		/// </summary>
		public Canvas			canvas;
		public StageCompleteView
								stageCompleteScreen;
		public DungeonCompleteView
								dungeonCompleteScreen;
		public DeathScreen		deathScreen;
		public Dialogs			dialogs;
		public Console			console;
		public ConsoleView		gameViewConsole;
		public DungeonMenu		menu;

		/// <summary>
		/// Raises drag, drop and use callbacks for items. This view resets it whenever the hero
		/// moves, starts camping or enters a stage.
		/// </summary>
		public ItemDragController
								itemDragController;

		/// <summary>
		/// allowKeyInput gates the keyboard hotkeys in Update. It is cleared together with
		/// inputController.enabled while the menu or the death screen is open, and on stage entry
		/// it is set only for Normal stages.
		/// </summary>
		StageInputController	inputController;
		bool					allowKeyInput;

		/// <summary>
		/// Fixed buffers reused by SaveDungeonState. The serializer writes into the input buffer
		/// through a MemoryStream wrapped around it, and the deflater writes the compressed bytes
		/// into the output buffer.
		/// </summary>
		byte[] dungeonStateBufIn = new byte[200000];
		byte[] dungeonStateBufOut = new byte[400000];

		/// <summary>
		/// Both are null outside a stage. StageEnteredEvent sets them and StageExitedEvent clears
		/// them, and input callbacks return early while stage is null.
		/// </summary>
		Dungeon					dungeon;
		Stage					stage;
		/// <summary>
		/// Maps actor id to its animator. Dead actors keep their entry, with the game object
		/// deactivated. The dictionary is rebuilt on every stage entry and set to null on exit.
		/// </summary>
		Dictionary<string,ActorAnimator>
								actorObjects;
		Dictionary<string,ItemAnimator>
								itemObjects;
		GameObject				elevatorBeamObject;

		/// <summary>
		/// Keyed by the row-major tile index y * Map.Width + x. For example, on a map 40 tiles wide
		/// a door at (3,2) has key 83.
		/// </summary>
		Dictionary<int,DoorAnimator>
								doorObjects;

		/// <summary>
		/// Uses the same tile-index key as doorObjects. RefreshSmokeBombs adds, refreshes and stops
		/// entries, so each tile holds at most one SmokeBomb.
		/// </summary>
		Dictionary<int,SmokeBomb>
								smokeBombs;

		/// <summary>
		/// Text naming what killed the hero, set in ActorDied. The death overlay's tap handler
		/// passes it to the death screen.
		/// </summary>
		string					heroDeathReason;
		/// <summary>
		/// Drawn at the hero's tile instead of the hero sprite while the hero is camping;
		/// UpdateHeroCampingStatus shows, hides and positions it.
		/// </summary>
		public SpriteRenderer	tentObject;

		/// <summary>
		/// Together with meleeAttackTutorialFlag, this holds the previous turn's result, so
		/// ActorTurnInitedEvent queues a tutorial only when the value changes from false to true.
		/// </summary>
		bool					rangedAttackTutorialFlag;
		/// <summary>
		/// Which ranged tutorial caption was last shown: 1 or 2, with 0 for none. A hero shot
		/// completes only the tutorial matching this value.
		/// </summary>
		int						displayedRangedAttackTutorial;
		bool					meleeAttackTutorialFlag;

		/// <summary>
		/// Set when the application loses focus. The next Update that has a stage starts
		/// PollForEnergyRefill once and then clears the flag.
		/// </summary>
		bool					shouldPollForEnergyRefill;

		float					lastKeyMovement = 0;

		/// <summary>
		/// The counter holds the length of the current held-move run. The flag makes a run count
		/// only once towards HoldToMoveTutorialCounter.
		/// </summary>
		int						heroConsecutiveMovesCounter;
		bool					heroConsecutiveMovesFlag;

		/// <summary>
		/// Null outside a stage.
		/// </summary>
		public Stage CurrentStage
		{
			get { return stage; }
		}

		#region Unity related stuff -----------------

		/// <summary>
		/// Copies the materials before anything edits them, gives MapView the lit and dark tile
		/// variants, and builds the ammo lookup. tileMaterialDark is instantiated from the copy
		/// already made here.
		/// </summary>
		void Awake ()
		{
			inputController = GetComponent<StageInputController> ();
			tileMaterial = Instantiate (tileMaterial);
			tileMaterialDark = Instantiate (tileMaterial);
			tileMaterialDark.name += "(Dark)";
			mapView.tileMaterialLit = tileMaterial;
			mapView.tileMaterialDark = tileMaterialDark;
			actorMaterial = Instantiate (actorMaterial);
			itemMaterial = Instantiate (itemMaterial);

			ammoDescDict = new Dictionary<AmmoType, AmmoDescription> ();
			foreach (AmmoDescription ad in ammoDescriptions)
			{
				// A duplicate ammo type is logged but still written, so the later array entry
				// replaces the earlier one.
				if (ammoDescDict.ContainsKey (ad.ammoType))
					Debug.LogError ("StageView.ammoDescriptions already contains "+ad.ammoType+".");
				ammoDescDict[ad.ammoType] = ad;
			}
		}

		/// <summary>
		/// Subscribes every input and UI callback once. These callbacks stay registered while no
		/// stage is loaded, which is why most of them check stage for null first.
		/// </summary>
		void Start ()
		{
			inputController.OnMove += OnMove;
			inputController.CanMove = CanMove;
			inputController.OnTap += OnTap;
			dock.OnSkipTurn += OnSkipTurn;
			dock.inventory.OnPickUpItem += OnPickUpItem;
			dock.spells.OnPickUpItem += OnPickUpItem;
			dock.weapons.OnPickUpItem += OnPickUpItem;
			dock.weapons.OnGrabTorch += OnGrabTorch;
			itemDragController.OnDropItem += OnDropItem;
			itemDragController.OnUseItem += OnUseItem;
			itemDragController.OnUseItemFromStage += OnUseItemFromStage;
			itemDragController.OnDragItem += OnDragItem;
			itemDragController.OnEndDraggingItem += OnEndDraggingItem;
			itemDragController.OnDragItemOverUseItemArea += OnDragItemOverUseItemArea;
			// The overlay tap acts only once the hero is dead. It hands control to the death
			// screen, and the death screen's OnHidden handler reverses these steps.
			dialogs.deathOverlay.OnTap += delegate {
				if (this.stage != null && this.stage.Hero.HP <= 0)
				{
					// Hide the canvas and deactivate ourself, to make sure no accidental taps get through.
					canvas.enabled = false;
					gameObject.SetActive (false);
					// Just to be safe.
					inputController.enabled = false;
					this.allowKeyInput = false;
					deathScreen.Show (dungeon, this.heroDeathReason);
					StopTorchSound ();
				}
			};
			dialogs.actorInfo.OnShoot += OnShoot;
			// OnTap hides the in-range marker of the monster whose info opens. Closing the dialog
			// recomputes the marker for every living non-hero actor that has an animator.
			dialogs.actorInfo.OnClose += delegate {
				/* Hide the trajectory line. */
				rangedTrajectory.Reset ();
				/* Restore the in-range indicators of monsters */
				if (this.stage != null)
				{
					foreach (Actor actor in this.stage.Actors)
					{
						if (!actor.IsHero && actor.HP > 0 && actorObjects.ContainsKey (actor.Id))
							actorObjects[actor.Id].SetInRangeIndicator (ShootAction.CanShoot (this.stage, this.stage.Hero, actor));
					}
				}
			};
			// Acts only when the stage can finish. When a beam exists, it plays the beam-up,
			// detaches the camera from the hero, and starts the beam sounds before finishing the
			// stage.
			goDownButton.onClick.AddListener (delegate
			{
				if (this.stage != null && this.stage.CanFinish)
				{
                    TrackFTUE("complete");
					if (this.elevatorBeamObject != null)
					{
						elevatorBeamObject.GetComponent<Animator> ().Play ("ElevatorBeam");
						SpriteRenderer sprite = elevatorBeamObject.transform.Find ("Effect").GetComponent<SpriteRenderer> ();
						// Moves the beam effect from the Torch1 layer, order 1, set on stage entry
						// to the Visibility layer at order 100 for the beam-up.
						sprite.sortingLayerName = "Visibility";
						sprite.sortingOrder = 100;
						camCtl.Follow (null);
						actorObjects[stage.Hero.Id].BeamUp ();
						// Resets the loop's pitch and sets its group volume to 0 before playing
						// it, so the two-second fade that follows starts from silence.
						MasterAudio.ChangeVariationPitch ("BeamLoop", true, null, 1f);
						MasterAudio.FadeSoundGroupToVolume ("BeamLoop", 0f, 0f);
                        MasterAudio.PlaySoundAndForget("BeamStart");
                        MasterAudio.PlaySoundAndForget ("BeamLoop");
						MasterAudio.FadeSoundGroupToVolume ("BeamLoop", 1f, 2f, null);
					}
					// This only marks the stage finished. Update calls dungeon.ExitStage once the
					// hero's animator stops animating, which lets the beam-up play first.
					this.stage.Finish ();
					RefreshUI ();
					// Force the dungeon state to be saved one last time.
					SaveDungeonState ();
				}
			});
			torchButtons.HideAll ();
			torchButtons.SetGrabCallback (OnGrabTorchButtonClicked);
			torchButtons.SetReturnCallback (OnReturnTorchButtonClicked);
			menu.OnClose += OnDungeonMenuClosed;
			menu.OnExit += OnDungeonMenuExitPressed;
			// The map popup opens only while a stage is running and not yet finished.
			topHud.mapButton.onClick.AddListener (delegate {
				if (this.stage != null && !this.stage.IsFinished)
					dialogs.mapPopup.Open (dungeon);
			});
			// Opens the dungeon menu under the same conditions as the Esc key: unfinished stage
			// and a living hero.
			topHud.floorButton.onClick.AddListener (delegate {
				if (this.stage != null && !this.stage.IsFinished && stage.Hero.HP > 0)
					OpenDungeonMenu ();
			});
			// Undoes the death overlay's tap handler: the view becomes active again and touch and
			// key input are restored.
			deathScreen.OnHidden += delegate {
				// Reactivate ourself and show the canvas.
				gameObject.SetActive (true);
				canvas.enabled = true;
				inputController.enabled = true;
				this.allowKeyInput = true;
			};
			// Returns the animator that played the death to the pool and builds a new one from the
			// revived hero's current state, then points the camera at it.
			deathScreen.OnRevive += delegate {
				// Recreate hero instance
				ObjectPool.Instance.ReturnObject (actorObjects[stage.Hero.Id].gameObject);
				actorObjects[stage.Hero.Id] = CreateActorInstance (stage.Hero);
				camCtl.Follow (actorObjects[stage.Hero.Id].transform);
				RefreshUI ();
			};
			// The speed-up button ends camping by calling FillUpEnergy on the stage, unlike the
			// free refill in PollForEnergyRefill.
			dialogs.campingIndicator.speedUpButtonClicked += delegate {
				if (this.stage == null)
					return;
				this.stage.FillUpEnergy ();
				RefreshUI ();
			};
			// Tapping the camping background queues a StopCampingAction through SetHeroAction,
			// like any other hero action.
			dialogs.campingIndicator.bgButtonClicked += delegate {
				if (this.stage == null)
					return;
				SetHeroAction (new StopCampingAction ());
			};
			dialogs.campingIndicator.campingTutorialClosed += delegate
			{
				if (this.stage == null)
					return;
				this.stage.Hero.SetTutorialCompleted (Tutorial.camping);
			};

			// Binds the current textures to both materials; stage entry and regained focus call
			// this again.
			UpdateTileMaterials ();
		}

		/// <summary>
		/// Walks the children from the last index down, so a child leaving effectsRoot during the
		/// loop does not shift the indices still to visit.
		/// </summary>
		void OnDisable()
		{
			for (int i = effectsRoot.childCount - 1; i >= 0; i--)
			{
				Transform child = effectsRoot.GetChild (i);
				ObjectPool.Instance.ReturnObject (child.gameObject);
			}
		}

		/// <summary>
		/// Both tile materials share the area sprite sheet and light mask; only the dark copy gets
		/// _Darken = 1. The flare buffer is also set globally here so that every shader can sample
		/// it.
		/// </summary>
		void UpdateTileMaterials ()
		{
			Shader.SetGlobalTexture ("_FlareBuf", flareBuffer);

			tileMaterial.SetTexture ("_SpriteSheet", tileSheet);
			tileMaterial.SetTexture ("_LightMask", tileLightingMask);
			tileMaterialDark.SetTexture ("_SpriteSheet", tileSheet);
			tileMaterialDark.SetTexture ("_LightMask", tileLightingMask);
			tileMaterialDark.SetInt ("_Darken", 1);
		}

        /// <summary>
        /// Regaining focus rebinds the tile textures and, in an unfinished stage, calls
        /// StartCamping. Losing focus only sets the poll flag, which Update acts on later.
        /// </summary>
        void OnApplicationFocus (bool focusStatus)
        {
            if (focusStatus)
            {
                UpdateTileMaterials();
                if (this.stage != null && !this.stage.IsFinished)
                    this.stage.StartCamping();
            }
            else
                shouldPollForEnergyRefill = true;
        }

		/// <summary>
		/// Asks the server whether the hero's energy was refilled, using the hero's race id. On an
		/// Ok response with energy_refilled, it names the donor in the console (gc_name, or name
		/// when that is null), tops energy up and ends camping. A failed response changes nothing.
		/// </summary>
		IEnumerator PollForEnergyRefill ()
		{
			var req = GameAPI.Instance.CheckEnergyRefill (new C2S_CheckEnergyRefill () {
				hero_id = stage.Hero.RaceId,
			});
			// Suspends the coroutine until the request finishes; only then is req.Response read.
			yield return req.Start ();
			var res = req.Response;
			if (res.Ok)
			{
				S2C_CheckEnergyRefill msg = res.Value;
				if (msg.energy_refilled)
				{
					IPublicPlayerInfo donor = msg.Irecap_event.Iplayer_info;
					String donorName = donor.gc_name ?? donor.name;
					console.Add (L10N.GetText ("console.energy_refilled", donorName));
					// The gift is free: FillUpEnergy would charge the speed-up price in gems.
					stage.Hero.AddEnergy (stage.Hero.MaxEnergy - stage.Hero.Energy);
					stage.StopCampingAfterSpeedUp (0);
				}
			}
		}

		/// <summary>
		/// Runs every frame while a stage exists. In order it flushes batched saves, starts a
		/// requested refill poll, handles Esc, updates the tutorials and top modeless dialogs, and
		/// then turns hotkeys into a hero action once the hero is idle.
		/// </summary>
		void Update ()
		{
			if (this.stage == null)
				return;

			// Pending saves from SaveDungeonStateDelayed are flushed when more than 20 are waiting
			// or a second has passed since the last request. Turns 0.3 s apart keep postponing the
			// save until the 21st request; a pause longer than one second flushes at once.
			if (delayedDungeonStateSaveCallsCount > 0)
			{
				if (delayedDungeonStateSaveCallsCount > 20 || Time.time-lastDelayedDungeonStateSaveTime > 1.0f)
					SaveDungeonState ();
			}

            if (shouldPollForEnergyRefill)
            {
                StartCoroutine(PollForEnergyRefill());
                shouldPollForEnergyRefill = false;
            }

            /* Command to open menu via [Esc] button works ALWAYS (allowKeyInput == true is ignored) - EventSystem.current does not filter this, only current displayed popups. */
            if (!(Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) && Input.GetKeyDown (KeyCode.Escape))
            {
                // Esc opens the menu only when no recap or complete screen is showing and the hero
                // is alive in an unfinished stage. Otherwise Esc goes to whichever complete screen
                // is active.
                if (!RecapScreen.Instance.gameObject.activeSelf && !stageCompleteScreen.gameObject.activeSelf && !dungeonCompleteScreen.gameObject.activeSelf &&
                    !this.stage.IsFinished && stage.Hero.HP > 0)
                    OpenDungeonMenu();
                else if (stageCompleteScreen.gameObject.activeSelf)
                    stageCompleteScreen.Esc();
                else if (dungeonCompleteScreen.gameObject.activeSelf)
                    dungeonCompleteScreen.Esc();
            }

            // These run even while the hero is animating or dead, because they come before the
            // early return below.
            dialogs.UpdatePotionTutorial (stage);
			dialogs.UpdateFoodTutorial (stage);
			dialogs.UpdateTopModeless ();

			// No action is queued while the hero's animation is playing or the hero is dead. This
			// also delays ExitStage until the finish animation has ended.
			if (actorObjects[stage.Hero.Id].IsAnimating || stage.Hero.HP <= 0)
				return;

			if (stage.IsFinished)
			{
				dungeon.ExitStage ();
				return;
			}

			/* don't process hotkeys while other UI elements are open */
			if (!allowKeyInput)
				return;

			// Each hotkey check below can overwrite action. The last assignment in source order
			// wins, and a move assigned by the direction chain can be replaced by the C, Shift+Esc
			// or Space checks.
			ActionBase action = null;
			bool holdingDown = Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift);
			bool repeatOk = Time.time-lastKeyMovement >= keyMovementDelay || holdingDown;

			// A fresh key press gives a move that is not marked repeated. A held key gives a
			// repeated move only when repeatOk is true, so held keys step at keyMovementDelay
			// intervals unless Shift is down.
			Func<Direction, KeyCode, ActionBase> testKey = (Direction dir, KeyCode key) => {
				if (Input.GetKeyDown (key))
					return new MoveAction (dir, false);
				else if (repeatOk && Input.GetKey (key))
					return new MoveAction (dir, true);
				else
					return null;
			};
			// Tries the three bindings for one direction in order and returns the first move
			// found, or null.
			Func<Direction, KeyCode, KeyCode, KeyCode, ActionBase> testKey3 = (Direction dir, KeyCode k1, KeyCode k2, KeyCode k3) => testKey (dir, k1) ?? testKey (dir, k2) ?? testKey (dir, k3);

			// The direction checks are chained with ??, so when several directions are pressed the
			// earlier one wins, in the order W, E, S, N.
			action = action ?? testKey3 (Direction.W, KeyCode.LeftArrow, KeyCode.A, KeyCode.H);
			action = action ?? testKey3 (Direction.E, KeyCode.RightArrow, KeyCode.D, KeyCode.L);
			action = action ?? testKey3 (Direction.S, KeyCode.DownArrow, KeyCode.S, KeyCode.J);
			action = action ?? testKey3 (Direction.N, KeyCode.UpArrow, KeyCode.W, KeyCode.K);

			/* c = complete dungeon (for debugging) */
			if (Input.GetKeyDown (KeyCode.C))
				action = new CheatCompleteAction ();

			/* <Shift> + <Esc> = kill self (for debugging) */
			if (holdingDown && Input.GetKeyDown (KeyCode.Escape))
				action = new CheatDieAction ();

			/* <Space> = skip turn */
			if (Input.GetKeyDown (KeyCode.Space))
				action = new SkipTurnAction ();

			/* p = pick up item (for debugging) */
			if (Input.GetKeyDown (KeyCode.P))
			{
				// Takes the first equippable item under the hero's shape and sends it to the bag
				// that matches its item class, slot 0. Other classes leave action null.
				var items = stage.GetItemsAtShape (stage.Hero.Position, stage.Hero.Shape, (Item it) => { return GameConfigHelper.IsItemEquippable (it.Config); }).ToArray ();
				if (items.Length > 0)
				{
					switch (items[0].Config.itemclass)
					{
						case ItemClass.clothing:
							action = new PickUpItemAction (items[0].Id, ItemBagType.Clothing, 0);
							break;
						case ItemClass.item:
							action = new PickUpItemAction (items[0].Id, ItemBagType.Items, 0);
							break;
						case ItemClass.magic:
							action = new PickUpItemAction (items[0].Id, ItemBagType.Spells, 0);
							break;
						case ItemClass.weapon:
							action = new PickUpItemAction (items[0].Id, ItemBagType.Weapons, 0);
							break;
					}
				}
			}

			/* x = 100 XP, 0 = reset spell cooldown (for debugging) */
			if (Input.GetKeyDown (KeyCode.X))
			{
				// Applied directly to the hero rather than queued as an action, so the HUD and
				// dock are refreshed here by hand.
				stage.Hero.AddXP (100);
				topHud.Refresh (stage);
			}
			if (Input.GetKeyDown (KeyCode.Alpha0))
			{
				stage.Hero.SetSpellCooldown (0);
				dock.Refresh (stage);
			}

			// Any queued keyboard action first closes open dialogs. Only moves restart the
			// key-repeat timer.
			if (action != null)
			{
				if (action is MoveAction)
					lastKeyMovement = Time.time;
				dialogs.CloseAll ();
				SetHeroAction (action);
			}
		}

		/// <summary>
		/// Single entry point for hero actions. While the swipe tutorial overlay is active, only a
		/// MoveAction is accepted and any other action is dropped. The action is stored as the
		/// hero's next action and is not carried out here.
		/// </summary>
		void SetHeroAction (ActionBase action)
		{
			if (this.stage == null)
				return;

			if (dialogs.swipeTutorial.activeSelf == true)
			{
				if (!(action is MoveAction))
					return;
			}

			stage.Hero.SetNextAction (action);
		}

		/// <summary>
		/// Does not grab the torch directly. It opens the torch-found dialog for torch1 at the
		/// neighbouring tile in dir, first showing the torch tutorial if it is not completed. The
		/// pick-up hint is enabled while pick_up_item is not completed.
		/// </summary>
		void OnGrabTorchButtonClicked (Direction dir)
		{
            TrackFTUE("tap_torch_button");

            itemDragController.DisplayPickUpTutorial = !stage.Hero.HasCompletedTutorial(Tutorial.pick_up_item);

			if (!stage.Hero.HasCompletedTutorial (Tutorial.torch))
			{
				this.dialogs.torchTutorialDialog.Open(delegate ()
				{
					dialogs.OpenTorchFound (GameConfigHelper.FindItem (stage.GameConfig, "torch1"), stage.Hero.Position + dir.ToIntVec2 ());
					stage.Hero.SetTutorialCompleted (Tutorial.torch);
				});
			}
			else
				dialogs.OpenTorchFound (GameConfigHelper.FindItem (stage.GameConfig, "torch1"), stage.Hero.Position + dir.ToIntVec2 ());
		}

		void OnReturnTorchButtonClicked (Direction dir)
		{
		}

		/// <summary>
		/// A grab marks the pick-up tutorial completed and closes the dialog. Lighting changes, so
		/// the layers are refreshed, and the torch loop sound starts only if the hero now holds a
		/// torch.
		/// </summary>
		public void HandleEvent (StageActorGrabbedTorchEvent ev)
		{
			MasterAudio.PlaySoundAndForget ("TorchHandle");
			stage.Hero.SetTutorialCompleted (Tutorial.pick_up_item);
			dialogs.CloseTorchFound ();
			RefreshUI ();
			RefreshLayers ();
			if (stage.Hero.HasTorch ())
				StartTorchSound ();
		}

		/// <summary>
		/// Refreshes UI and layers after a torch is returned; the torch loop stops only when the
		/// hero holds no torch at all.
		/// </summary>
		public void HandleEvent (StageActorReturnedTorchEvent ev)
		{
			MasterAudio.PlaySoundAndForget ("TorchHandle");
			RefreshUI ();
			RefreshLayers ();
			if (!stage.Hero.HasTorch ())
				StopTorchSound ();
		}

		/// <summary>
		/// Recomputes the torch flares, both mist layers, and per-object visibility and lighting.
		/// It is called after torch, door and prop changes that alter light or line of sight.
		/// </summary>
		void RefreshLayers ()
		{
			flares.UpdateTorches (stage);
			visibilityLayer.Refresh (stage);
			visibilityLayer2.Refresh (stage);
			UpdateVisibility ();
		}

		/// <summary>
		/// Turns off touch and key input until OnDungeonMenuClosed turns them on again; does
		/// nothing outside a dungeon.
		/// </summary>
		void OpenDungeonMenu ()
		{
			if (dungeon == null)
				return;
			inputController.enabled = false;
			allowKeyInput = false;
			menu.Open (dungeon);
            TrackFTUE("open_dungeon_menu");
		}

		void OnDungeonMenuClosed ()
		{
			inputController.enabled = true;
			allowKeyInput = true;
		}

		/// <summary>
		/// Leaves the dungeon early through the Dungeon object, then records the analytics event.
		/// </summary>
		void OnDungeonMenuExitPressed ()
		{
			if (dungeon == null)
				return;
			dungeon.ExitEarly ();
            TrackFTUE("exit_dungeon");
        }

		/// <summary>
		/// Last screen size seen by LateUpdate, so _FlareCoordMul is recomputed only after a
		/// resolution change. Both start at 0, so the first LateUpdate with a stage always sets it.
		/// </summary>
		int prevWidth = 0;
		int prevHeight = 0;

		void LateUpdate ()
		{
			if (this.stage == null)
				return;

			if (prevWidth != Screen.width || prevHeight != Screen.height)
			{
				prevWidth = Screen.width;
				prevHeight = Screen.height;
				// Divides each screen dimension by 2048. For example, a 1024×768 screen gives
				// (0.5, 0.375).
				Vector2 s = new Vector2 ((float)Screen.width/(float)2048, (float)Screen.height/(float)2048);
				Shader.SetGlobalVector ("_FlareCoordMul", s);
			}
		}

		/// <summary>
		/// Editor gizmos: a grid with one line per map unit over the whole map and, for each living
		/// monster in the Attack state, its current path drawn through tile centres.
		/// </summary>
		void OnDrawGizmos ()
		{
			if (this.stage == null)
				return;

			var map = stage.Map;

			Gizmos.color = Color.white;

			for (int y=0; y<=map.Height; y++)
			{
				/* horizontal grid lines */
				Gizmos.DrawLine (new Vector3 (0, y, 0), new Vector3 (map.Width, y, 0));
			}

			for (int x=0; x<=map.Width; x++)
			{
				/* vertical grid lines */
				Gizmos.DrawLine (new Vector3 (x, 0, 0), new Vector3 (x, map.Height, 0));
			}

			/* display active monster paths */
			foreach (Actor actor in stage.Actors)
			{
				// Every non-hero actor is cast to Monster here to read its state and path.
				if (actor.IsHero || actor.HP <= 0)
					continue;
				Monster m = (Monster)actor;
				if (m.MonsterState.ActionState != MonsterActionState.Attack)
					continue;
				IntVec2[] points = m.CurrentPath.ToArray ();
				for (int i=1; i<points.Length; i++)
				{
					Gizmos.DrawLine (new Vector3(points[i-1].x+0.5f, points[i-1].y+0.5f, 0), new Vector3(points[i].x+0.5f, points[i].y+0.5f, 0));
				}
			}
		}

		#endregion

		#region UI/input related Methods -----------------

		/// <summary>
		/// Queues the move first, then deals with tutorials. The swipe tutorial is completed only
		/// by a non-held swipe towards a tile the hero can enter. The hold overlay is dismissed by
		/// any move gesture.
		/// </summary>
		void OnMove (Direction dir, bool holdingDown)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			SetHeroAction (new MoveAction (dir, holdingDown));

			if (MoveAction.CanMoveTo (this.stage, this.stage.Hero, stage.Hero.Position + dir.ToIntVec2 ()) && !holdingDown)
			{
				if (!this.stage.Hero.HasCompletedTutorial (Tutorial.swipe_to_move))
                {
                    this.stage.Hero.SetTutorialCompleted(Tutorial.swipe_to_move);
                    // Sent only in the first-stage funnel, because stage2 is false.
                    TrackFTUE("swipe_to_move", stage2: false);
                }

				/* Cannot hide this earlier because HandleEvent (StageHeroMovedEvent) would not be received. */
				if (dialogs.swipeTutorial.activeSelf)
				{
					dialogs.swipeTutorial.SetActive (false);
					dock.SetVisible (true);
				}
			}

			/* Cannot hide this earlier because HandleEvent (StageHeroMovedEvent) would not be received. */
			if (dialogs.holdTutorial.activeSelf)
			{
				dialogs.holdTutorial.SetActive (false);
				dock.SetVisible (true);
			}
		}

		/// <summary>
		/// Queues a turn skip; ignored outside a running stage.
		/// </summary>
		void OnSkipTurn ()
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			SetHeroAction (new SkipTurnAction ());
		}

		void OnPickUpItem (string id, ItemBagType itemBag, int slotIndex)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			SetHeroAction (new PickUpItemAction (id, itemBag, slotIndex));
		}

		void OnGrabTorch (IntVec2 torchPos, ItemBagType itemBag, int slotIndex)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			SetHeroAction (new GrabTorchAction (torchPos, itemBag, slotIndex));
		}

		/// <summary>
		/// Clears the preview, ignores empty slots, and ignores health potions while the potion
		/// tutorial is incomplete. The release point is floored to a tile, e.g. world (5.7, 3.2)
		/// gives (5,3).
		/// </summary>
		void OnDropItem (ItemBagType itemBagType, int slotIndex, Vector3 screenPos)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			throwTrajectory.Reset ();

			EquippedItemBag bag = stage.Hero.ItemBags[itemBagType];
			if (bag.IsSlotEmpty (slotIndex))
				return;
			IItemConfig itemCfg = bag.Get (slotIndex).Config;

            /* Prevent dropping health potions during the inventory tutorial. */
            bool preventPotionDroppingDuringInventoryTutorial = !stage.Hero.HasCompletedTutorial (Tutorial.potion) && GameConfigHelper.IsHealthPotion (itemCfg);
            if (preventPotionDroppingDuringInventoryTutorial)
                return;

			Vector3 worldPos = cam.ScreenToWorldPoint (screenPos);
			IntVec2 tgtPos = new IntVec2 (Mathf.FloorToInt(worldPos.x), Mathf.FloorToInt (worldPos.y));
			if (DropItemAction.CanDropItem (stage, stage.Hero, itemCfg, tgtPos))
				SetHeroAction (new DropItemAction (itemBagType, slotIndex, tgtPos));
			else
			{
				/* Adjust drop pos if necessary */
				IntVec2 tgtRel;
				// When the floored tile is rejected, the stage raycasts from the hero towards the
				// release point, and the tile it returns in tgtRel is used as the drop target.
				TorvaRio.UniMath.Vector2 tgtAbs;
				stage.Raycast (stage.Hero, new Vector2 (worldPos.x, worldPos.y), out tgtRel, out tgtAbs);
				SetHeroAction (new DropItemAction (itemBagType, slotIndex, tgtRel));
			}
		}

		/// <summary>
		/// Converts the drag position to world space and redraws the throw preview, allowing the
		/// potion tutorial branch.
		/// </summary>
		void OnDragItem (IItemConfig itemCfg, Vector3 screenPos)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			Vector3 worldPos = cam.ScreenToWorldPoint (screenPos);
			UpdateItemTrajectory (itemCfg, worldPos, true);
		}

		/// <summary>
		/// Builds the drag preview for an item at a world position. It decides whether the arc is
		/// visible and which tiles get highlighted, or, during the health potion tutorial, toggles
		/// the tutorial message instead of drawing anything.
		/// </summary>
		void UpdateItemTrajectory (IItemConfig itemCfg, Vector3 worldPos, bool allowPotionTutorial)
		{
			IntVec2 tgtPos = new IntVec2 (Mathf.FloorToInt(worldPos.x), Mathf.FloorToInt (worldPos.y));

			/* Include magic range bonus in range indication */
			int rangeAddition = 0;
			// Spells add a range bonus: magic points times magic_range_addition_per_magic_point,
			// then Math.Round, which rounds halves to even. With 0.5 per point, magic 7 gives 4,
			// and magic 5 gives 2.
			if (itemCfg.itemclass == ItemClass.magic)
			{
				Abilities stats = new Abilities (stage.GameConfig, stage.Hero);
				int magic = stats.CalcMagic ();
				rangeAddition = (int)Math.Round (magic * stage.GameConfig.Ivariables.magic_range_addition_per_magic_point);
			}

			Func<IntVec2, IntVec2, bool> highlightFunc = null;
			bool vectorIsVisible = false;
			// Spells are previewed only when the cooldown is 0. Actor spells need an actor under
			// the pointer, area spells always show, and spells without a target show only over the
			// hero's own tile.
			if (itemCfg.itemclass == ItemClass.magic)
			{
				if (stage.Hero.SpellCooldown <= 0)
				{
					if (itemCfg.target == ItemTarget.actor && stage.GetActorAt (tgtPos) != null)
					{
						vectorIsVisible = true;
						if (itemCfg.effect_range > 0)
						{
							highlightFunc = (p, center) => ThrowHighlightFunc (p, center, itemCfg.effect_range+rangeAddition);
						}
					}
					else if (itemCfg.target == ItemTarget.area)
					{
						vectorIsVisible = true;
						if (Math.Max (itemCfg.range, itemCfg.effect_range) > 0)
						{
							// An area's radius is range when that is positive, otherwise
							// effect_range, plus the magic bonus.
							highlightFunc = (p, center) => ThrowHighlightFunc (p, center, rangeAddition+(itemCfg.range > 0 ? itemCfg.range : itemCfg.effect_range));
						}
					}
					else if (itemCfg.target == ItemTarget.none && tgtPos == stage.Hero.Position)
					{
						vectorIsVisible = true;
					}
				}
			}
			else
			{
				/* Allow using potion on self. */
				vectorIsVisible = true;
				// Non-spell items always show the arc. Only the highlight depends on the target
				// type, with the same radius rules as spells.
				if (itemCfg.target == ItemTarget.actor && itemCfg.effect_range > 0 && stage.GetActorAt (tgtPos) != null)
				{
					highlightFunc = (p, center) => ThrowHighlightFunc (p, center, itemCfg.effect_range+rangeAddition);
				}
				else if (itemCfg.target == ItemTarget.area && Math.Max (itemCfg.range, itemCfg.effect_range) > 0)
				{
					highlightFunc = (p, center) => ThrowHighlightFunc (p, center, rangeAddition+(itemCfg.range > 0 ? itemCfg.range : itemCfg.effect_range));
				}
			}

            /* Allow only drag-releasing potions on hero sprite itself if the player hasn't used a potion yet. */
            bool canDisplayPotionUseTutorial = allowPotionTutorial && !stage.Hero.HasCompletedTutorial(Tutorial.potion) && GameConfigHelper.IsHealthPotion(itemCfg);
			// While the health potion tutorial applies, no arc is drawn. The message is shown only
			// when the pointer is within the 3×3 tiles centred on the hero; for a hero at (10,10)
			// that is x and y from 9 to 11.
			if (!canDisplayPotionUseTutorial)
			{
				if (vectorIsVisible)
					throwTrajectory.Set (stage, worldPos, DropItemAction.CanDropItem (stage, stage.Hero, itemCfg, tgtPos), true, highlightFunc);
				else
					throwTrajectory.Reset ();
			}
			else
			{
				bool potionOverHeroSprite = IntRect.MinSize (stage.Hero.Position-IntVec2.one, 3*IntVec2.one).Contains (tgtPos);
				if (dialogs.potionTutorialMessage.activeSelf != potionOverHeroSprite )
					dialogs.potionTutorialMessage.SetActive (potionOverHeroSprite);
			}
		}

		/// <summary>
		/// Previews the item as if it were released on the centre of the hero's tile. The potion
		/// tutorial branch is disabled, so the arc itself is drawn.
		/// </summary>
		void OnDragItemOverUseItemArea (IItemConfig itemCfg)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			UpdateItemTrajectory (itemCfg, new Vector3 (stage.Hero.Position.x+0.5f, stage.Hero.Position.y+0.5f, 0), false);
		}

		/// <summary>
		/// A tile is highlighted when it lies inside the CircleUtil circle of the given radius and
		/// the matching square, is walkable, and is visible to the hero.
		/// </summary>
		bool ThrowHighlightFunc (IntVec2 p, IntVec2 center, int radius)
		{
			return CircleUtil.Contains (radius, p-center) && Math.Abs (p.x-center.x) <= radius && Math.Abs (p.y-center.y) <= radius && Tile.IsWalkable (stage.Map.Get (p)) && stage.CanSee (stage.Hero, p);
		}

		void OnEndDraggingItem ()
		{
			throwTrajectory.Reset ();
		}

		/// <summary>
		/// The preview is cleared before the checks, so it also clears outside a stage. Only the
		/// Items and Spells bags can be used here; area items target the hero's tile, all others
		/// target the hero.
		/// </summary>
		void OnUseItem (ItemBagType itemBag, int slotIndex)
		{
			throwTrajectory.Reset ();

			if (this.stage == null || this.stage.IsFinished)
				return;

			if (stage.Hero.ItemBags[itemBag].IsSlotEmpty (slotIndex))
				return;

			if (itemBag == ItemBagType.Items || itemBag == ItemBagType.Spells)
			{
				EquippedItem item = stage.Hero.ItemBags[itemBag].Get (slotIndex);
				if (item.Config.target == ItemTarget.area)
					SetHeroAction (new UseItemOnAreaAction (itemBag, slotIndex, item, stage.Hero.Position));
				else
					SetHeroAction (new UseItemOnActorAction (itemBag, slotIndex, item, stage.Hero));
			}
		}

		/// <summary>
		/// Uses an item lying on the stage on the hero. The action is queued, and its result
		/// arrives as StageActorUsedItemFromStageEvent.
		/// </summary>
		void OnUseItemFromStage (Item item)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			SetHeroAction (new UseItemFromStageOnSelfAction (item));
		}

		/// <summary>
		/// Tells the input controller whether the hero can step in a direction. Outside a running
		/// stage it answers true.
		/// </summary>
		bool CanMove (Direction dir)
		{
			if (this.stage == null || this.stage.IsFinished)
				return true;

			return MoveAction.CanMoveTo (this.stage, this.stage.Hero, stage.Hero.Position + dir.ToIntVec2 ());
		}

		/// <summary>
		/// A tap on the hero lists the equippable items underneath; a tap on another visible actor
		/// opens its info. Any tap on an actor returns early, so only taps on tiles without an
		/// actor dismiss the hold overlay.
		/// </summary>
		void OnTap (Vector3 screenPos)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			Vector3 worldPos = cam.ScreenToWorldPoint (screenPos);
			IntVec2 tgtPos = new IntVec2 (Mathf.FloorToInt(worldPos.x), Mathf.FloorToInt (worldPos.y));

			// Taps outside the map bounds are ignored.
			if (!stage.Map.Bounds.Contains (tgtPos))
				return;

			Actor actor = stage.GetActorAt (tgtPos);
			if (actor != null)
			{
				if (actor.IsHero)
				{
					Item[] items = stage.GetItemsAtShape (actor.Position, actor.Shape, (Item item) => { return GameConfigHelper.IsItemEquippable (item.Config); }).ToArray ();
					if (items.Length > 0)
					{
						// Sorts by descending item level, e.g. levels 1, 3, 2 become 3, 2, 1.
						System.Array.Sort (items, (Item a, Item b) => { return b.Config.level - a.Config.level; });
						itemDragController.Reset ();
						// The pick-up hint appears only when exactly one item is listed and
						// pick_up_item is not completed.
						itemDragController.DisplayPickUpTutorial = !stage.Hero.HasCompletedTutorial (Tutorial.pick_up_item) && items.Length == 1;
						dialogs.OpenItemsFound (items);
						dialogs.itemsFoundIndicatorTutorial.Close ();
                        if (ftue != FTUE.None)
                        {
                            if (Array.Find(items, (Item item) => { return GameConfigHelper.IsPotion(item.Config); }) != null)
                                TrackFTUE("open_potion_dialog");
                            if (Array.Find(items, (Item item) => { return item.Config.id == "sword1"; }) != null)
                                TrackFTUE("open_swatter_dialog");
                        }
                        MasterAudio.PlaySoundAndForget ("UIFoundStuff");
                    }
				}
				else if (stage.CanSee (stage.Hero, actor.Position))
				{
					dock.CloseInventoryPopups ();
					if (actorObjects.ContainsKey (actor.Id))
					{
						ActorAnimator anim = actorObjects[actor.Id];
						dialogs.OpenActorInfo (actor.Id, anim.transform, Vector3.zero, actor);

						// When the monster can be shot, the trajectory to it is drawn and its
						// in-range marker is hidden; the dialog's close handler restores the
						// marker.
						if (ShootAction.CanShoot (stage, stage.Hero, actor))
						{
							rangedTrajectory.Set (stage, anim.transform.localPosition, ShootAction.CanShoot (stage, stage.Hero, actor), false, null);
							anim.SetInRangeIndicator (false);
						}
						MasterAudio.PlaySoundAndForget ("UITap");
					}
				}
				return;
			}

			/* Cannot hide this earlier because HandleEvent (OnTapActor) would not be received. */
			if (dialogs.holdTutorial.activeSelf)
			{
				dialogs.holdTutorial.SetActive (false);
				dock.SetVisible (true);
			}
		}

		/// <summary>
		/// Closes dialogs and checks CanShoot again when the button is pressed before queuing the
		/// shot.
		/// </summary>
		void OnShoot (string actorId)
		{
			if (this.stage == null || this.stage.IsFinished)
				return;

			dialogs.CloseAll ();

			Actor actor = stage.GetActor (actorId);
			if (ShootAction.CanShoot (stage, stage.Hero, actor))
				SetHeroAction (new ShootAction (actor));
		}
		#endregion

		#region Graphics related methods

		/// <summary>
		/// Rebuilds the id-to-animator map for every actor on the stage, including dead ones.
		/// </summary>
		void CreateActors ()
		{
			actorObjects = new Dictionary<string,ActorAnimator> ();
			foreach (Actor actor in stage.Actors)
			{
				actorObjects[actor.Id] = CreateActorInstance (actor);
			}
		}

		/// <summary>
		/// Takes a pooled actor object and sets it up fully from the actor's current state:
		/// position, sprite, material, lighting, visibility, indicators and buffs. Stage entry,
		/// monster generation and revive all use it.
		/// </summary>
		ActorAnimator CreateActorInstance (Actor actor)
		{
			GameObject prefab = actor.IsBoss ? bossPrefab : actorPrefab;
			GameObject instance = ObjectPool.Instance.RequestObject (prefab);
			instance.transform.parent = actorsRoot;
			// Centres the sprite on the actor's shape width and half a tile up its row. For
			// example, a 2-wide actor at (4,7) is placed at (5, 7.5).
			instance.transform.localPosition = new Vector3 (0.5f * actor.Shape.Width + actor.Position.x, 0.5f + actor.Position.y, 0);
			ActorAnimator anim = instance.GetComponent<ActorAnimator> ();
			anim.IsHero = actor.IsHero;
			Sprite sprite;
			// Race ids ending in "-ghost" reuse the base race's animation by cutting the last six
			// characters, e.g. "abc-ghost" loads "abc". The animator switches to ghost mode and
			// ghost material.
			bool ghostMode = actor.RaceId.EndsWith ("-ghost");
			if (ghostMode)
			{
				sprite = Icons.Instance.actorAnimations.Get (actor.RaceId.Substring (0, actor.RaceId.Length-6));
				anim.MakeGhost ();
			}
			else
			{
				sprite = Icons.Instance.actorAnimations.Get (actor.RaceId);
			}
			// A missing sprite is logged, and a null texture is passed to the material.
			Texture2D icons = null;
			if (sprite != null)
				icons = sprite.texture;
			else
				log.Error (($"Missing sprites for character {actor.RaceId}."));
			if (ghostMode)
				anim.SetSpriteMaterial (ghostMaterial, icons);
			else
				anim.SetSpriteMaterial (actorMaterial, icons);

			// Only the hero's animator plays its event sounds.
			EventSounds eventSounds = anim.GetComponent<EventSounds> ();
			if (eventSounds != null)
				eventSounds.enabled = actor.IsHero;

			// Sorting order is Map.Height minus the row, so lower rows draw in front. On a 30-high
			// map, row 5 gets 25 and row 10 gets 20.
			anim.SetSortingOrder (stage.Map.Height - actor.Position.y);
			anim.SetIsLit (stage.Lighting.Get (actor.Position));
			anim.SetVisibility (stage.CanSee (stage.Hero, actor.Position));
			anim.SetLootCursor (false);

			/* set actor state */
			anim.SetLowHealthIndicator (actor.IsHero && actor.HP > 0 && !(actor.HP > stage.GameConfig.Ivariables.display_low_hp_warning_at));
			// The hero shows these warnings only while alive and at or below the configured
			// threshold.
			anim.SetLowEnergyIndicator (actor.IsHero && actor.HP > 0 && !(actor.Energy > stage.GameConfig.Ivariables.display_low_energy_warning_at));
			if (!actor.IsHero)
			{
				// While the hero has revival rage, every monster shows the flee state whatever its
				// own state is.
				anim.SetActionStateIndicator (stage.Hero.AnyBuff ((Buff buff) => { return buff.RevivalRage; }) ? MonsterActionState.FleeActor : actor.MonsterState.ActionState);
			}
			else
			{
				SetHeroActionStateIndicator (anim);
			}
			anim.SetIsBoss (actor.IsBoss);
			anim.SetIsMonsterGenerator (actor.IsGenerator);
			anim.SetHeading (actor.Heading);
			if (!actor.IsHero && actor.HP > 0)
			{
				anim.SetInRangeIndicator (ShootAction.CanShoot (stage, stage.Hero, actor));
			}
			RefreshSpellOfSmell (anim, actor);
			anim.SetFreezeEffectIndicator (actor.AnyBuff ((Buff buff) => { return buff.Freeze; }));
			anim.SetInvisibility (actor.AnyBuff ((Buff buff) => { return buff.Invisibility; }));
			anim.SetRage (actor.AnyBuff ((Buff buff) => { return buff.RevivalRage; }));
			anim.SetPoisoned (actor.AnyBuff ((Buff buff) => { return buff.Poison; }));
			anim.SetHungry (actor.IsHero && !(actor.Energy > 0));

			// A dead actor keeps its animator entry, but its object stays inactive.
			if (actor.HP <= 0)
				instance.SetActive(false);

			return anim;
		}

		/// <summary>
		/// The hero shows Roam under revival rage, otherwise Confused under confusion, otherwise
		/// Idle; rage wins when both are present.
		/// </summary>
		void SetHeroActionStateIndicator (ActorAnimator anim)
		{
			anim.SetActionStateIndicator (stage.Hero.AnyBuff ((Buff buff) => { return buff.RevivalRage; }) ? MonsterActionState.Roam : stage.Hero.AnyBuff ((Buff buff) => { return buff.Confusion; }) ? MonsterActionState.Confused : MonsterActionState.Idle);
		}

		/// <summary>
		/// Re-applies lighting, loot cursor and state indicators to a living actor's existing
		/// animator after a revive. Position, visibility, freeze and invisibility are left as they
		/// were.
		/// </summary>
		void RestoreActorAnimations (Actor actor)
		{
			if (actor.HP <= 0 || !actorObjects.ContainsKey (actor.Id))
				return;
			ActorAnimator anim = actorObjects[actor.Id];
			anim.SetIsLit (stage.Lighting.Get (actor.Position));
			anim.SetLootCursor (false);
			if (!actor.IsHero)
			{
				anim.SetActionStateIndicator (stage.Hero.AnyBuff ((Buff buff) => { return buff.RevivalRage; }) ? MonsterActionState.FleeActor : actor.MonsterState.ActionState);
			}
			else
			{
				SetHeroActionStateIndicator (anim);
			}
			anim.SetIsBoss (actor.IsBoss);
			anim.SetIsMonsterGenerator (actor.IsGenerator);
			anim.SetRage (actor.AnyBuff ((Buff buff) => { return buff.RevivalRage; }));
			anim.SetPoisoned (actor.AnyBuff ((Buff buff) => { return buff.Poison; }));
			anim.SetHungry (actor.IsHero && !(actor.Energy > 0));
			if (!actor.IsHero && actor.HP > 0)
			{
				anim.SetInRangeIndicator (ShootAction.CanShoot (stage, stage.Hero, actor));
			}
		}

		void DestroyActors ()
		{
			foreach (ActorAnimator anim in actorObjects.Values)
			{
				// Each animator is released before its object goes back to the pool.
				anim.Release ();
				ObjectPool.Instance.ReturnObject (anim.gameObject);
			}
			actorObjects = null;
		}

		void CreateItems ()
		{
			itemObjects = new Dictionary<string,ItemAnimator> ();
			foreach (Item item in stage.Items)
			{
				itemObjects[item.Id] = CreateItemInstance (item);
			}
		}

		/// <summary>
		/// Takes a pooled item object and sets it up from the item's state. Items sit at x + 0.5 on
		/// their row with no vertical offset, unlike actors.
		/// </summary>
		ItemAnimator CreateItemInstance (Item item)
		{
			GameObject instance = ObjectPool.Instance.RequestObject (itemPrefab);
			instance.transform.parent = itemsRoot;
			instance.transform.localPosition = new Vector3 (0.5f + item.Position.x, item.Position.y, 0);
			ItemAnimator anim = instance.GetComponent<ItemAnimator> ();
			Sprite sprite;
			Sprite rect;
			Icons.Instance.itemSprites.Get (item.ItemId, out sprite, out rect);
			// Passes the difference between the first UV of the rect sprite and the first UV of
			// the item sprite as an offset to the material.
			anim.SetSpriteMaterial (itemMaterial, sprite, rect.uv[0] - sprite.uv[0]);
			anim.SetIsLit (stage.Lighting.Get (item.Position));
			// Traps stay hidden unless the hero has the thieving skill or the trap has gone off;
			// all items also require line of sight.
			anim.SetVisibility (stage.CanSee (stage.Hero, item.Position) && (!GameConfigHelper.IsTrap (item.Config) || stage.Hero.Skill == HeroSkill.thieving || item.HasGoneOff));
			anim.SetSortingOrder (stage.Map.Height - item.Position.y, GameConfigHelper.IsProp (item.Config));
			// Burning torches on the ground get a dynamic flare that the animator owns.
			if (GameConfigHelper.IsBurningTorch (item.Config))
				anim.SetTorchObject (flares.AddDynamicFlare (item.Position));
			// The ammo badge shows only on ranged weapons whose item id matches a weapon the hero
			// has equipped.
			if (GameConfigHelper.IsRangedWeapon (item.Config) && stage.Hero.Weapons.Any ((EquippedItem e) => { return e.Id == item.ItemId; }))
				anim.ShowAmmo (GetAmmoDesc (item.Config.ammo_type).icon5x5, item.Ammo);
			else
				anim.HideAmmo ();
			return anim;
		}

		void DestroyItems ()
		{
			foreach (ItemAnimator anim in itemObjects.Values)
			{
				ObjectPool.Instance.ReturnObject (anim.gameObject);
			}
			itemObjects = null;
		}

		void CreateDoors ()
		{
			doorObjects = new Dictionary<int, DoorAnimator> ();
			foreach (Door door in stage.Doors)
			{
				doorObjects[door.Position.y * stage.Map.Width + door.Position.x] = CreateDoorInstance (door);
			}
		}

		/// <summary>
		/// Locked and Unlocked doors both start closed with the instant flag, and every other state
		/// starts open. The sprite sheets are chosen by area.
		/// </summary>
		DoorAnimator CreateDoorInstance (Door door)
		{
			Direction doorFacing = stage.Map.GetDoorFacingDirection (door.Position);

			GameObject prefab = (doorFacing == Direction.N || doorFacing == Direction.S) ? doorVerticalPrefab : doorLeftPrefab;
			GameObject instance = ObjectPool.Instance.RequestObject (prefab);
			instance.transform.parent = doorsRoot;
			instance.transform.localPosition = new Vector3 (0.5f + door.Position.x, door.Position.y, 0);
			DoorAnimator anim = instance.GetComponent<DoorAnimator> ();
			switch (door.State)
			{
				case DoorState.Locked:
					anim.Close (true);
					anim.Lock ();
					break;
				case DoorState.Unlocked:
					anim.Close (true);
					anim.Unlock ();
					break;
				default:
					anim.Open (true);
					anim.Unlock ();
					break;
			}
			// The sheet index is the area number minus 1, clamped to the last sheet. For example,
			// area 5 with three sheets uses index 2.
			int areaIndex = dungeon.DungeonDesc.area-1;
			anim.SetSpriteMaterial (doorMaterial,
								  Icons.Instance.doorSheets[Math.Min(Icons.Instance.doorSheets.Length-1,areaIndex)],
								  Icons.Instance.doorMaskSheets[Math.Min(Icons.Instance.doorMaskSheets.Length-1,areaIndex)],
								  Icons.Instance.doorShadowSheets[Math.Min(Icons.Instance.doorShadowSheets.Length-1,areaIndex)]);
			anim.SetIsLit (stage.Lighting.Get (door.Position));
			anim.SetSortingOrder (stage.Map.Height - door.Position.y);
			anim.SetMirrored (doorFacing == Direction.E);
			return anim;
		}

		void DestroyDoors ()
		{
			foreach (DoorAnimator anim in doorObjects.Values)
			{
				ObjectPool.Instance.ReturnObject (anim.gameObject);
			}
			doorObjects = null;
		}

		/// <summary>
		/// Brings the map, flares and every animator in line with the hero's current sight and the
		/// stage lighting. The hero and dead actors are skipped, and objects without an animator
		/// entry are ignored.
		/// </summary>
		void UpdateVisibility ()
		{
			mapView.UpdateVisibility ();
			flares.UpdateVisibility ((IntVec2 p, int mask) => mapView.IsTileVisible (p, mask));
			foreach (Actor actor in stage.Actors)
			{
				if (actor.IsHero)
					continue;
				if (!actorObjects.ContainsKey (actor.Id))
					continue;
				if (actor.HP <= 0)
					continue;
				ActorAnimator anim = actorObjects[actor.Id];
				anim.SetVisibility (stage.CanSee (stage.Hero, actor.Position));
				anim.SetIsLit (stage.Lighting.Get (actor.Position));
			}
			foreach (Item item in stage.Items)
			{
				if (!itemObjects.ContainsKey (item.Id))
					continue;
				ItemAnimator anim = itemObjects[item.Id];
				anim.SetVisibility (stage.CanSee (stage.Hero, item.Position) && (!GameConfigHelper.IsTrap (item.Config) || stage.Hero.Skill == HeroSkill.thieving || item.HasGoneOff));
				anim.SetIsLit (stage.Lighting.Get (item.Position));
			}
			foreach (Door door in stage.Doors)
			{
				if (!doorObjects.ContainsKey (door.Position.y * stage.Map.Width + door.Position.x))
					continue;
				DoorAnimator anim = doorObjects[door.Position.y * stage.Map.Width + door.Position.x];
				anim.SetVisibility (stage.CanSee (stage.Hero, door.Position));
				anim.SetIsLit (stage.Lighting.Get (door.Position));
			}
			// The elevator beam needs no living boss and a visible end tile.
			if (elevatorBeamObject != null)
				elevatorBeamObject.SetActive ((!stage.IsBossStage || !stage.IsBossAlive ()) && stage.CanSee (stage.Hero, stage.Map.EndPos));
		}

		/// <summary>
		/// Refreshes the dock and on-screen buttons, and shows the hero's torch sprite only while
		/// the hero has a torch.
		/// </summary>
		void RefreshUI ()
		{
			if (this.stage == null)
				return;

			dock.Refresh (stage);

			RefreshOnScreenButtons ();
			actorObjects[stage.Hero.Id].SetTorchEnabled (stage.Hero.HasTorch ());
		}

		void RefreshOnScreenButtons ()
		{
			// The grab button needs a running stage, a hero who is alive and not camping
			// (CampingStartedAt 0), and a grab-able torch next to the hero. Its sound and
			// analytics event fire on every refresh that shows it.
			Direction torchButtonDir = Direction.N;
			bool displayTorchButton = this.stage != null
								   && !this.stage.IsFinished
								   && this.stage.Hero.CampingStartedAt == 0
								   && this.stage.Hero.HP > 0
								   && this.stage.CanGrabTorchFrom (stage.Hero.Position, out torchButtonDir)
									  ;

			Direction weaponButtonDir = Direction.N;
			bool displayWeaponButton = false;

			if (displayTorchButton)
			{
				torchButtons.DisplayGrab (torchButtonDir);
				MasterAudio.PlaySoundAndForget ("UICollectible");
                TrackFTUE("display_torch_button");
            }
			else if (displayWeaponButton)
				torchButtons.DisplayReturn (weaponButtonDir);
			else
				torchButtons.HideAll ();

			// The finish button follows the same rules for a running stage, camping and life, plus
			// CanFinish.
			if (this.stage != null && this.stage.Hero.CampingStartedAt == 0 && this.stage.Hero.HP > 0 && this.stage.CanFinish)
			{
				goDownButton.gameObject.SetActive (true);
				if (this.stage.IsFinalStage)
				{
					goDownButtonIcon.gameObject.SetActive (false);
					goDownButtonText.text = L10N.GetText("finish_stage_button.final");
				}
				else
				{
					goDownButtonIcon.gameObject.SetActive (true);
					goDownButtonText.text = L10N.GetText("finish_stage_button");
				}
			}
			else
				goDownButton.gameObject.SetActive (false);
		}
		#endregion

#region FTUE analytics
	/// <summary>
	/// None turns tracking off; Stage1 and Stage2 select the event prefix.
	/// </summary>
	enum FTUE {None, Stage1, Stage2};

    /// <summary>
    /// Sends the prefixed event only in the matching funnel; the flags let callers leave a funnel
    /// out. In Stage1, TrackFTUE("x", stage2: false) sends "stage1_x", while in Stage2 it sends
    /// nothing.
    /// </summary>
    public void TrackFTUE(string eventName, bool stage1 = true, bool stage2 = true)
    {
        if (stage1 && ftue == FTUE.Stage1)
            Tracking.Instance.FTUE("stage1_" + eventName);
        if (stage2 && ftue == FTUE.Stage2)
            Tracking.Instance.FTUE("stage2_" + eventName);
    }

	/// <summary>
	/// Funnels apply only until the player has finished area 1, dungeon 1: depth 1 selects Stage1
	/// and depth 2 selects Stage2, and "ready" is sent when a funnel is chosen.
	/// </summary>
	void InitFTUE ()
	{
		ftue = FTUE.None;
		if (!dungeon.PlayerData.Iworld_progress.Any ((IWorldMapDungeon d) => d.area == 1 && d.dungeon == 1 && d.state == WorldMapDungeonState.finished))
		{
			if (stage.DepthInDungeon == 1)
			{
				ftue = FTUE.Stage1;
                TrackFTUE("ready");
			}
			else if (stage.DepthInDungeon == 2)
			{
				ftue = FTUE.Stage2;
                TrackFTUE("ready");
            }
		}
		// Presetting the flag to true when there is no funnel suppresses the hold_to_move event.
		ftueHoldToMoveEventSent = ftue == FTUE.None;
	}

		#region Event Handler
		/// <summary>
		/// Builds the whole view for a new stage. The order matters: dungeon and stage are stored
		/// before anything reads them, actors exist before the hero flare and camera, and items and
		/// doors exist before UpdateVisibility indexes their dictionaries. Tile textures are
		/// assigned before UpdateTileMaterials binds them.
		/// </summary>
		public void HandleEvent (StageEnteredEvent ev)
		{
			dungeon = ev.dungeon;
			stage = ev.stage;

            gameObject.SetActive (true);
            this.canvas.enabled = true;

            LoadingScreen.Instance.Hide ();
            menu.Close ();

            InitFTUE ();

            // The area graphics set is indexed from 0, so the event's area index minus 1 is used.
            AreaGraphicsSet areaGfx = Icons.Instance.areaGfx.Get (ev.areaIndex - 1);
			this.visibilityLayer.SetSprite (areaGfx.mist);
			visibilityLayer.Setup (stage);
			this.visibilityLayer2.SetSprites (areaGfx.mistDither0, areaGfx.mistDither1);
			visibilityLayer2.Setup (stage);
			mapView.Setup (stage, this.tileSprites);
			this.flares.Setup (stage);
			CreateActors ();
			ActorAnimator heroActor = actorObjects[stage.Hero.Id];
			heroActor.SetTorchObject (flares.AddDynamicFlare (stage.Hero.Position));
			// Normal stages show the canvas and make the camera follow the hero. The other types
			// hide the canvas and give the hero object to the complete screen.
			if (ev.type == StageType.Normal)
			{
				canvas.enabled = true;
				camCtl.Follow (heroActor.transform);
				PlaylistController.InstanceByName ("PlaylistController1").FadeToVolume (1.0f, 3.0f);
				MasterAudio.FadeBusToVolume ("Hero", 1.0f, 1.0f);
			}
			else
			{
				canvas.enabled = false;
				camCtl.Follow (null);
				if (ev.type == StageType.StageComplete)
				{
					stageCompleteScreen.SetHero (heroActor.gameObject);
					PlaylistController.InstanceByName ("PlaylistController1").FadeToVolume (0.1f, 0.4f);
				}
				else
				{
					// For dungeon completion the camera is moved onto the hero's position before
					// the complete screen takes over.
					camCtl.MatchPosition (heroActor.transform.position);
					dungeonCompleteScreen.SetHero (heroActor.gameObject);
					PlaylistController.InstanceByName ("PlaylistController1").FadeToVolume (0.0f, 0.3f);
				}

			}
			camCtl.SetMapBounds (new Rect (0, 0, stage.Map.Width, stage.Map.Height));

			this.CreateItems ();
			// Touch and key input are enabled only for Normal stages.
			inputController.enabled = ev.type == StageType.Normal;
			allowKeyInput = ev.type == StageType.Normal;
			inputController.Reset ();

			// Created before RefreshSmokeBombs, which fills it from the smoke already on the
			// stage.
			this.smokeBombs = new Dictionary<int,SmokeBomb> ();

			this.CreateDoors ();
			// The beam is shown at once unless a living boss guards the stage. It starts on the
			// Torch1 layer, and the finish button later moves it.
			if (stage.IsFinalStage)
			{
				this.elevatorBeamObject = ObjectPool.Instance.RequestObject (elevatorBeamPrefab);
				this.elevatorBeamObject.transform.parent = this.transform;
				this.elevatorBeamObject.transform.localPosition = new Vector3 (stage.Map.EndPos.x + 0.5f, stage.Map.EndPos.y, 0);
				this.elevatorBeamObject.SetActive (!stage.IsBossStage || !stage.IsBossAlive ());
				SpriteRenderer sprite = elevatorBeamObject.transform.Find ("Effect").GetComponent<SpriteRenderer> ();
				sprite.sortingLayerName = "Torch1";
				sprite.sortingOrder = 1;
			}

			console.Clear ();
			dock.Init (stage);
			itemDragController.Reset ();
			topHud.Init (stage);
			topHudWhenCamping.Hide();
			throwTrajectory.Reset ();
			rangedTrajectory.Reset ();
			dialogs.potionTutorialMessage.SetActive (false);
			// Textures must be assigned before UpdateTileMaterials below binds them.
			this.tileSheet = areaGfx.tileSheet;
			this.tileLightingMask = areaGfx.tileMask;
			UpdateTileMaterials ();
			UpdateVisibility ();
			RefreshSmokeBombs (false);

			// The swipe tutorial takes precedence. The random-generation message appears only when
			// swipe is not pending, and the hold tutorial only when neither of those applies; none
			// of them show while camping.
			bool displaySwipeTutorial = !stage.Hero.HasCompletedTutorial (Tutorial.swipe_to_move) && stage.Hero.CampingStartedAt == 0;
			// The go-to-exit message appears only on area 1, dungeon 1, stage 1 when not camping.
			// Its dialog holds back the overlays until it closes.
			bool goToExitMessage = stage.Hero.CampingStartedAt == 0 && ev.areaIndex == 1 && ev.dungeonIndex == 1 && ev.stageIndex == 1;
			bool randomGenMessage = !displaySwipeTutorial && !stage.Hero.HasCompletedTutorial (Tutorial.random_generation) && ev.areaIndex == 1 && ev.dungeonIndex == 2 && ev.stageIndex == 1;
			bool displayHoldTutorial = !displaySwipeTutorial && !randomGenMessage && !stage.Hero.HasCompletedTutorial (Tutorial.hold_to_move) && stage.Hero.CampingStartedAt == 0;

			/* hide tutorial overlays (swipe) while this dialog is open */
			if (goToExitMessage)
			{
				dialogs.swipeTutorial.SetActive (false);
				this.dialogs.holdTutorial.SetActive (false);
				this.dialogs.goToExitTutorialDialog.Open(delegate() {
					// The close callback checks the stage again, because the stage may have ended
					// or the hero died while the dialog was open.
					if (this.stage != null && !this.stage.IsFinished && stage.Hero.HP > 0)
					{
						if (displaySwipeTutorial)
							dialogs.swipeTutorial.SetActive (displaySwipeTutorial);
						else if (displayHoldTutorial)
							dialogs.holdTutorial.SetActive (displayHoldTutorial);
					}
				});
			}
			else
			{
				dialogs.swipeTutorial.SetActive (displaySwipeTutorial);
				this.dialogs.holdTutorial.SetActive (displayHoldTutorial);
			}

			if (randomGenMessage)
			{
				this.dialogs.randomGenTutorialDialog.Open(delegate () {
					if (this.stage != null)
						this.stage.Hero.SetTutorialCompleted (Tutorial.random_generation);
				});
			}

			/* hide dock during swipe tutorial */
			dock.SetVisible (!displaySwipeTutorial && !displayHoldTutorial);
			// The potion hint stays enabled until the potion tutorial is completed.
			itemDragController.DisplayPotionTutorial = !stage.Hero.HasCompletedTutorial (Tutorial.potion);

			// Starts the reverb that matches the hero's tile: corridor for pathway tiles, room
			// otherwise.
			if (ev.type == StageType.Normal)
				MasterAudio.FireCustomEvent (Tile.IsPathway (stage.Map.Get (stage.Hero.Position)) ? "ReverbCorridor" : "ReverbRoom", heroActor.transform.position);

			// StartTorchSound plays only when this is null, so clearing it first makes a held
			// torch start a new loop.
			torchSoundReference = null;
			if (stage.Hero.HasTorch ())
				StartTorchSound ();

			// Sets the baseline for the edge checks in ActorTurnInitedEvent, so a tutorial
			// condition already true on entry does not fire immediately.
			rangedAttackTutorialFlag = ShouldDisplayRangedAttackTutorial (stage);
			displayedRangedAttackTutorial = 0;
			meleeAttackTutorialFlag = ShouldDisplayMeleeAttackTutorial (stage);
			dialogs.ClearTopModelessQueue ();
			UpdateHeroCampingStatus ();
			dialogs.mapPopup.gameObject.SetActive (false);
			// The death overlay is shown on entry when the hero is already dead.
			dialogs.deathOverlay.gameObject.SetActive (stage.Hero.HP <= 0);
			RefreshUI ();
		}

		/// <summary>
		/// After a revive, switches the playlist to "Area N" when MasterAudio has one with that
		/// name and otherwise to "Area 1", restores torch sound and animator state, and queues the
		/// revenge rage notice, which is skipped if the hero is dead when it would appear.
		/// </summary>
		public void HandleEvent (HeroRevivedEvent ev)
		{
			/* After a CTL simulation involving respawn, we want to display the reset hear-monster state. */
			SaveDungeonState ();

			dialogs.deathOverlay.gameObject.SetActive (false);
			PlaylistController plCtl = PlaylistController.InstanceByName ("PlaylistController1");
			string plName = $"Area {dungeon.AreaIndex}";
			bool hasPlaylist = MasterAudio.GrabPlaylist (plName, false) != null;
			if (hasPlaylist)
				plCtl.ChangePlaylist (plName);
			else
				plCtl.ChangePlaylist ("Area 1");
				
			plCtl.PlayRandomSong ();
			plCtl.FadeToVolume (1.0f, 2.0f);

			if (stage.Hero.HasTorch ())
				StartTorchSound ();
			foreach (Actor actor in stage.Actors)
			{
				RestoreActorAnimations (actor);
			}

			MasterAudio.PlaySoundAndForget ("HeroRage");
			dialogs.ClearTopModelessQueue ();
			dialogs.EnqueueTopModeless ("revenge_rage", delegate {
				if (this.stage == null || this.stage.Hero.HP <= 0)
					return null;
				dialogs.revengeRageNotification.gameObject.SetActive (true);
                return dialogs.revengeRageNotification.gameObject;
			});
			RefreshUI ();
			this.topHud.Refresh (stage);

		}

		public void HandleEvent (StageMonsterGeneratedEvent ev)
		{
			// Builds an animator for the new monster; the generator plays its animation only if it
			// has an animator of its own.
			actorObjects[ev.monster.Id] = CreateActorInstance (ev.monster);
			if (actorObjects.ContainsKey (ev.generator.Id))
				actorObjects[ev.generator.Id].GenerateAnotherMonster ();
		}

		/// <summary>
		/// True once the melee tutorial is done and the hero can shoot some actor, passing 4 to
		/// CanShootAnyActor.
		/// </summary>
		static bool ShouldDisplayRangedAttackTutorial (Stage stage)
		{
			return stage.Hero.HasCompletedTutorial (Tutorial.melee_attack) && stage.CanShootAnyActor (stage.Hero, 4);
		}

		/// <summary>
		/// True when some living non-hero lies within 4 in both coordinate differences and the hero
		/// and that actor can see each other.
		/// </summary>
		static bool ShouldDisplayMeleeAttackTutorial (Stage stage)
		{
			return stage.FindActor ((Actor actor) => !actor.IsHero && actor.HP > 0 && actor.Position.x - stage.Hero.Position.x <= 4 && actor.Position.y - stage.Hero.Position.y <= 4 && stage.CanSee (actor, stage.Hero.Position) && stage.CanSee (stage.Hero, actor.Position)) != null;
		}

		/// <summary>
		/// Plays the torch loop only when no reference is held, so repeated calls never stack
		/// loops.
		/// </summary>
		void StartTorchSound ()
		{
			if (torchSoundReference == null)
				torchSoundReference = MasterAudio.PlaySound ("TorchAtmo");
		}

		/// <summary>
		/// Fades the loop out over 0.1 s and always clears the reference, even if it was already
		/// null.
		/// </summary>
		void StopTorchSound ()
		{
			if (torchSoundReference != null)
				torchSoundReference.ActingVariation.FadeOutNow (0.1f);
			torchSoundReference = null;
		}

		PlaySoundResult torchSoundReference;

		/// <summary>
		/// Clears stage and dungeon first, so Update and pending callbacks stop acting.
		/// Deactivating the object runs OnDisable, which returns the remaining effects to the pool.
		/// </summary>
		public void HandleEvent (StageExitedEvent ev)
		{
			dungeon = null;
			stage = null;
			this.gameObject.SetActive (false);
			mapView.Teardown ();
			this.visibilityLayer.Teardown ();
			this.visibilityLayer2.Teardown ();
			this.flares.Teardown ();
			DestroyActors ();
			DestroyItems ();
			DestroyDoors ();
			inputController.Reset ();
			smokeBombs.Clear ();
			if (elevatorBeamObject != null)
			{
				ObjectPool.Instance.ReturnObject (elevatorBeamObject);
				elevatorBeamObject = null;
			}
			StopTorchSound ();
		}

		public void HandleEvent (StageActorSkippedTurnEvent ev)
		{
			// Only the hero plays the skip-turn animation.
			if (ev.actor.IsHero && actorObjects.ContainsKey (ev.actor.Id))
				actorObjects[ev.actor.Id].SkipTurn ();
		}

		/// <summary>
		/// Moves the actor's animator to its new tile. For the hero it also resets drags and
		/// previews, recomputes visibility, the UI and every in-range marker, and advances the
		/// hold-to-move tutorial; other actors only update their visibility and in-range marker.
		/// </summary>
		public void HandleEvent (StageActorMovedEvent ev)
		{
			ActorAnimator anim = actorObjects[ev.actor.Id];
			anim.SetHeading (ev.actor.Heading);
			anim.SetSortingOrder (stage.Map.Height - ev.actor.Position.y);
			anim.SetIsLit (stage.Lighting.Get (ev.actor.Position));
			// Uses the same centring as CreateActorInstance: half the shape's width across and
			// half a tile up.
			anim.MoveTo (new Vector2 (0.5f * ev.actor.Shape.Width + ev.actor.Position.x, 0.5f + ev.actor.Position.y));
			if (ev.actor.IsHero)
			{
				MasterAudio.PlaySoundAndForget ("HeroMove");
				itemDragController.Reset ();
				throwTrajectory.Reset ();
				rangedTrajectory.Reset ();
				UpdateVisibility ();
				RefreshUI ();
				foreach (Actor actor in stage.Actors)
				{
					if (actor.HP <= 0 || actor.IsHero || !actorObjects.ContainsKey (actor.Id))
						continue;
					actorObjects[actor.Id].SetInRangeIndicator (ShootAction.CanShoot (stage, ev.actor, actor));
				}
				dialogs.CloseItemsFoundIndicator ();
				actorObjects[stage.Hero.Id].SetLootCursor (false);
				byte playerCurTile = stage.Map.Get (ev.actor.Position);
				byte playerPrevTile = stage.Map.Get (ev.prevPos);
				// The reverb changes only when the tile value differs from the one the hero left.
				if (playerPrevTile != playerCurTile)
					MasterAudio.FireCustomEvent (Tile.IsPathway (playerCurTile) ? "ReverbCorridor" : "ReverbRoom", anim.transform.position);
				// While the finish button is visible, every hero step plays a sound.
				if (goDownButton.gameObject.activeSelf)
				{
					MasterAudio.PlaySoundAndForget ("UIFoundStuff");
				}

				// A non-repeated move starts a new run at 1, and each repeated move adds 1. With
				// threshold 5 and 3 minimum uses, three separate runs of a tap followed by at
				// least four held steps complete the tutorial.
				if (!ev.isRepeatedMovement)
				{
					heroConsecutiveMovesCounter = 1;
					heroConsecutiveMovesFlag = false;
				}
				else
				{
                    if (ftueHoldToMoveEventSent == false)
                    {
                        ftueHoldToMoveEventSent = true;
                        TrackFTUE("hold_to_move");
                    }
                    if (!stage.Hero.HasCompletedTutorial (Tutorial.hold_to_move))
		            {
			            // Held moves on area 1, dungeon 1, depth 1 do not count towards the
			            // tutorial.
			            if (!(dungeon.DungeonDesc.area == 1 && dungeon.DungeonDesc.dungeon == 1 && stage.DepthInDungeon == 1))
			            {
				            heroConsecutiveMovesCounter++;
				            if (!heroConsecutiveMovesFlag && heroConsecutiveMovesCounter >= stage.GameConfig.Ivariables.move_by_holding_tutorial_use_threshold_tiles)
				            {
					            heroConsecutiveMovesFlag = true;
					            stage.Hero.HoldToMoveTutorialCounter++;
					            if (stage.Hero.HoldToMoveTutorialCounter >= stage.GameConfig.Ivariables.move_by_holding_tutorial_min_uses)
                                {
						            stage.Hero.SetTutorialCompleted( Tutorial.hold_to_move);
                                    TrackFTUE("hold_to_move_tutorial_completed");
                                }
				            }
			            }
		            }
                }
			}
			else
			{
				// Other actors only update their visibility and in-range marker.
				anim.SetVisibility (stage.CanSee (stage.Hero, ev.actor.Position));
				anim.SetInRangeIndicator (ShootAction.CanShoot (stage, stage.Hero, ev.actor));
			}
		}

		/// <summary>
		/// Repositions and re-sorts the item's animator. Unlike CreateItemInstance, this visibility
		/// check has no special trap rule.
		/// </summary>
		public void HandleEvent (StageItemMovedEvent ev)
		{
			ItemAnimator anim = itemObjects[ev.item.Id];
			anim.SetSortingOrder (stage.Map.Height - ev.item.Position.y, GameConfigHelper.IsProp (ev.item.Config));
			anim.MoveTo (new Vector2 (0.5f + ev.item.Position.x, ev.item.Position.y));
			anim.SetVisibility (stage.CanSee (stage.Hero, ev.item.Position));
			anim.SetIsLit (stage.Lighting.Get (ev.item.Position));
		}

		/// <summary>
		/// Like StageItemMovedEvent, plus the push sound.
		/// </summary>
		public void HandleEvent (StageActorPushedItemEvent ev)
		{
			ItemAnimator anim = itemObjects[ev.item.Id];
			anim.SetSortingOrder (stage.Map.Height - ev.item.Position.y, GameConfigHelper.IsProp (ev.item.Config));
			anim.MoveTo (new Vector2 (0.5f + ev.item.Position.x, ev.item.Position.y));
			anim.SetVisibility (stage.CanSee (stage.Hero, ev.item.Position));
			anim.SetIsLit (stage.Lighting.Get (ev.item.Position));
			MasterAudio.PlaySoundAndForget ("PushProp");
		}

		public void HandleEvent (StageActorLostHPEvent ev)
		{
			if (!ev.actor.IsHero)
				return;

			MasterAudio.PlaySoundAndForget ("HeroDamage", 1.0f, 1.0f, 0.3f);		// Play immediately does not work here

			int displayLowHPThreshold = stage.GameConfig.Ivariables.display_low_hp_warning_at;
			// The low-health popup opens only when a living hero crosses down into the threshold.
			// With a threshold of 10, going from 12 to 8 opens it; going from 8 to 6 does not.
			if (ev.actor.HP > 0 && ev.actor.HP <= displayLowHPThreshold && ev.prevHP > displayLowHPThreshold)
			{
				dialogs.lowHealthIndicator.Open (actorObjects[stage.Hero.Id].transform, Vector3.zero);
				MasterAudio.PlaySoundAndForget ("HeroLowHealth");
			}
			actorObjects[ev.actor.Id].SetLowHealthIndicator (ev.actor.HP > 0 && !(ev.actor.HP > displayLowHPThreshold));
		}

		public void HandleEvent (StageActorDiedEvent ev)
		{
			ActorDied (ev);
		}

		/// <summary>
		/// Plays the death animation, then writes the console line, updates rewards and sounds, and
		/// saves immediately for the hero.
		/// </summary>
		void ActorDied (StageActorDiedEvent ev)
		{
			ActorAnimator anim = actorObjects[ev.actor.Id];
			anim.Die (delegate {
				// The burst points away from the killer. For an actor at (3,5) killed from (2,5)
				// it is (1,0), and with no killer it is zero.
				Vector2 fatalHitDir = ev.killedBy != null ? (ev.actor.Position - ev.killedBy.Position).normalized : Vector2.zero;
				if (anim.SpriteSheet != null)
					PixelEffect.Spawn (pixelEffectPrefab, effectsRoot, anim.transform.position, anim.SpriteSheet, fatalHitDir, ev.actor.Heading == Direction.W);
			});

			if (ev.actor.IsHero)
			{
				console.Add (L10N.GetText ("console.hero_died"));
				MasterAudio.PlaySoundAndForget ("DeathEffect");
				MasterAudio.PlaySoundAndForget ("HeroDie");
				// A death by a monster names the killer; any other reason uses the localized key
				// "deathreason." followed by the reason.
				if (ev.reason == "monster")
				{
					heroDeathReason = GetMonsterName (ev.killedBy);
				}
				else
				{
					heroDeathReason = L10N.GetText ("deathreason." + ev.reason);
				}
				PlaylistController.InstanceByName ("PlaylistController1").FadeToVolume (0.0f, 0.5f);
                dialogs.deathOverlay.gameObject.SetActive(true);
				RefreshUI ();
				/* Immediately save state */
				SaveDungeonState ();
			}
			else
			{
				MasterAudio.PlaySoundAndForget ("DeathEffect", 0.3f, 1.0f, 0.1f);		// Play immediately does not work here

				// Gold, XP and the soul effect are shown only when the hero or no one made the
				// kill.
				if (ev.killedBy == null || ev.killedBy.IsHero)
				{
					this.console.Add (L10N.GetText ("console.monster_died", GetMonsterName (ev.actor), ev.goldBonus, ev.xpBonus), Console.Extra (ConsoleExtra.Gold, ev.goldBonus), Console.Extra (ConsoleExtra.XP, ev.xpBonus));
					topHud.SetGold (stage.Hero.Gold);
					topHud.SetXP (stage.Hero.XP);
					if (ev.goldBonus > 0)
						GetEffects.Instance.Spawn (new Vector3 (stage.Hero.Position.x + 0.5f, stage.Hero.Position.y + 0.5f, 0), GetIcon.Gold, ev.goldBonus, true, false, 0.2f);
					// When gold is also shown, the XP popup is delayed 0.6 s instead of 0.2 s so
					// the two do not overlap.
					if (ev.xpBonus > 0)
						GetEffects.Instance.Spawn (new Vector3 (stage.Hero.Position.x + 0.5f, stage.Hero.Position.y + 0.5f, 0), GetIcon.XP, ev.xpBonus, true, false, ev.goldBonus > 0 ? 0.6f : 0.2f);
					// The monster-killed tutorial opens when the soul reaches the hero, and only
					// if the stage is still running and the hero is alive.
					Projectile.Spawn (harvestedSoulPrefab, effectsRoot, cam, flares, ev.actor.Position, stage.Hero, IntVec2.zero, AttackResult.Hit, delegate {
						if (this.stage == null || this.stage.Hero.HP <= 0)
							return;
						if (!stage.Hero.HasCompletedTutorial (Tutorial.monster_killed))
						{
							dialogs.ClearTopModelessQueue ();
							dialogs.monsterKilledTutorialDialog.Open (ev.goldBonus, ev.xpBonus);
							inputController.Reset ();
							this.stage.Hero.SetTutorialCompleted (Tutorial.monster_killed);
						}
					}, null);
				}
				else
				{
					this.console.Add (L10N.GetText ("console.monster_died_by_monster", GetMonsterName (ev.actor)));
				}
				// A killed ghost is reported to the server in its own coroutine.
				if (ev.actor is Ghost)
				{
					Ghost ghost = (Ghost)ev.actor;
					IPublicPlayerInfo pi = ghost.GhostPlayerInfo();
					StartCoroutine(ReportGhostKilled(pi.id));
				}

				// When a boss dies on a final stage, the beam is placed again and UpdateVisibility
				// reactivates it.
				if (elevatorBeamObject != null && ev.actor.IsBoss)
				{
					elevatorBeamObject.transform.localPosition = new Vector3 (stage.Map.EndPos.x + 0.5f, stage.Map.EndPos.y, 0);
					UpdateVisibility ();
				}
			}
			topHud.Refresh (stage);
		}

		/// <summary>
		/// Sends the killed ghost's player id to the server; the response is not read.
		/// </summary>
		IEnumerator ReportGhostKilled (string playerId)
		{
			var req = GameAPI.Instance.GhostKilled(new C2S_GhostKilled () {
				ghost_id = playerId,
			});
			
			yield return req.Start ();
		}

		/// <summary>
		/// The hero gets a floating HP loss, a UI refresh and a console line; monsters also show
		/// their HP bar.
		/// </summary>
		public void HandleEvent (ActorLostHPBecauseOutOfEnergyEvent ev)
		{
			ActorAnimator anim = actorObjects[ev.actor.Id];
			anim.TakeDamage ();
			if (ev.actor.IsHero)
				GetEffects.Instance.Spawn (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0), GetIcon.HPNegative, -ev.amount, true, false, 0.0f);
			else
			{
				anim.DisplayHP (ev.actor.HP, ev.actor.MaxHP, ev.amount);
				GetEffects.Instance.Spawn (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0), GetIcon.MonsterDamage, -ev.amount, false, false, 0.0f);
			}
			if (ev.actor.IsHero)
			{
				RefreshUI ();
				this.console.Add (L10N.GetText ("console.hero_took_damage_out_of_energy"), Console.Extra (ConsoleExtra.DamageToHero, ev.amount));
			}
		}

		/// <summary>
		/// Same display as the out-of-energy damage, with the poison console text.
		/// </summary>
		public void HandleEvent (ActorLostHPBecausePoisonEvent ev)
		{
			ActorAnimator anim = actorObjects[ev.actor.Id];
			anim.TakeDamage ();
			if (ev.actor.IsHero)
				GetEffects.Instance.Spawn (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0), GetIcon.HPNegative, -ev.amount, true, false, 0);
			else
			{
				anim.DisplayHP (ev.actor.HP, ev.actor.MaxHP, ev.amount);
				GetEffects.Instance.Spawn (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0), GetIcon.MonsterDamage, -ev.amount, false, false, 0);
			}
			if (ev.actor.IsHero)
			{
				RefreshUI ();
				this.console.Add (L10N.GetText ("console.hero_took_damage_poison"), Console.Extra (ConsoleExtra.DamageToHero, ev.amount));
			}
		}

		/// <summary>
		/// A burned-out torch changes the lighting for anyone holding it; for the hero the loop
		/// stops only if no torch remains.
		/// </summary>
		public void HandleEvent (TorchBurnedOutEvent e)
		{
			RefreshUI ();
			RefreshLayers ();
			if (e.actor.IsHero)
			{
				this.console.Add (L10N.GetText ("console.hero_torch_burned_out"));
				if (!e.actor.HasTorch ())
					StopTorchSound ();
				MasterAudio.PlaySoundAndForget ("TorchOut");
			}
		}

		public void HandleEvent (StageActorHitPropEvent ev)
		{
			attackAnimation (ev.actor, ev.item.Position, false);
			if (ev.actor.IsHero)
			{
				this.console.Add (L10N.GetText ("console.hero_hit_prop", L10N.GetText (ev.item.Config.id)), Console.Extra (ConsoleExtra.DamageFromHero, ev.damage));
				if (stage.Hero.HasTorch ())
				{
					MasterAudio.PlaySoundAndForget ("TorchHandle");
					MasterAudio.PlaySoundAndForget ("SwordHit", 1.0f, 1.0f, 0.1f);	// Play immediately would not work here
				}
				else
				{
					MasterAudio.PlaySoundAndForget ("FistAttack");
					MasterAudio.PlaySoundAndForget ("FistHit", 1.0f, 1.0f, 0.1f);	// Play immediately would not work here
				}
				// Each weapon slot flashes only when it holds a melee weapon, meaning neither
				// ranged nor a shield.
				if (!stage.Hero.Weapons.IsSlotEmpty(0) && !GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(0).Config) && !GameConfigHelper.IsShield(stage.Hero.Weapons.Get(0).Config))
					dock.FlashWeapon1 ("Attack");
				if (!stage.Hero.Weapons.IsSlotEmpty(1) && !GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(1).Config) && !GameConfigHelper.IsShield(stage.Hero.Weapons.Get(1).Config))
					dock.FlashWeapon2 ("Attack");
				GetEffects.Instance.Spawn (new Vector3 (ev.item.Position.x + 0.5f, ev.item.Position.y + 0.5f, 0), GetIcon.MonsterDamage, -ev.damage);
			}
			else
			{
				this.console.Add (L10N.GetText ("console.monster_hit_prop", GetMonsterName (ev.actor), L10N.GetText (ev.item.Config.id)), Console.Extra (ConsoleExtra.DamageFromMonster, ev.damage));
				MasterAudio.PlaySoundAndForget ("FistAttack", 0.4f);						// Play immediately would not work here
				MasterAudio.PlaySoundAndForget ("FistHit", 0.4f, 1.0f, 0.1f);				// Play immediately would not work here
			}
		}

		/// <summary>
		/// Chooses the up, down or side attack animation only by comparing rows, so any attack
		/// within the same row uses the side variant. lucky selects the variant for critical hits.
		/// </summary>
		void attackAnimation (Actor actor, IntVec2 attackedPos, bool lucky)
		{
			ActorAnimator attackingActorAnim = actorObjects[actor.Id];
			attackingActorAnim.SetHeading (actor.Heading);
			if (attackedPos.y > actor.Position.y)
			{
				if (actor.IsHero)
					attackingActorAnim.HeroAttackUp (lucky);
				else
					attackingActorAnim.MonsterAttackUp (lucky);
			}
			else if (attackedPos.y < actor.Position.y)
			{
				if (actor.IsHero)
					attackingActorAnim.HeroAttackDown (lucky);
				else
					attackingActorAnim.MonsterAttackDown (lucky);
			}
			else
			{
				if (actor.IsHero)
					attackingActorAnim.HeroAttack (lucky);
				else
					attackingActorAnim.MonsterAttack (lucky);
			}
		}

		public void HandleEvent (StageActorBreakPropEvent ev)
		{
			// The break effect is placed where the prop's animator stood, before that animator
			// goes back to the pool and leaves the map.
			GameObject instance = ObjectPool.Instance.RequestObject (itemBreakAnimPrefab);
			instance.SetActive (true);
			instance.transform.parent = effectsRoot;
			instance.transform.localPosition = itemObjects[ev.item.Id].transform.localPosition;

			ObjectPool.Instance.ReturnObject (itemObjects[ev.item.Id].gameObject);
			itemObjects.Remove (ev.item.Id);
			MasterAudio.PlaySoundAndForget ("BreakItem", 1.0f, 1.0f, 0.05f, "BreakProp");
			if (ev.actor.IsHero)
			{
				if (ev.rewardGoldAmount > 0)
				{
					GetEffects.Instance.Spawn (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0), GetIcon.Gold, ev.rewardGoldAmount, true, false, 0.0f);
					console.Add (L10N.GetText ("console.hero_broke_prop", L10N.GetText(ev.item.Config.id)), Console.Extra (ConsoleExtra.Gold, ev.rewardGoldAmount));
				}
				else
				{
					console.Add (L10N.GetText ("console.hero_broke_prop", L10N.GetText(ev.item.Config.id)));
				}
			}
			else
			{
				this.console.Add (L10N.GetText ("console.monster_broke_prop", GetMonsterName (ev.actor), L10N.GetText (ev.item.Config.id)));
			}
			// An item hidden behind the prop gets a new animator, with visibility and lighting set
			// here.
			if (ev.rewardItem != null)
			{
				/* reveal item hidden behind prop */
				ItemAnimator anim = CreateItemInstance (ev.rewardItem);
				anim.SetVisibility (stage.CanSee (stage.Hero, ev.rewardItem.Position));
				anim.SetIsLit (stage.Lighting.Get (ev.rewardItem.Position));
				itemObjects[ev.rewardItem.Id] = anim;
				console.Add (L10N.GetText ("console.broken_prop_revealed_item", L10N.GetText (ev.rewardItem.Config.id)));
			}

			UpdateVisibility ();
			RefreshLayers ();
		}

		public void HandleEvent (StageActorOpenedDoorEvent ev)
		{
			// Doors are looked up by their row-major tile index.
			doorObjects[ev.doorPos.y * stage.Map.Width + ev.doorPos.x].Open (false);
			MasterAudio.PlaySoundAndForget ("DoorOpen");
			RefreshLayers ();
		}

		public void HandleEvent (StageActorUnlockedDoorEvent ev)
		{
			doorObjects[ev.doorPos.y * stage.Map.Width + ev.doorPos.x].Unlock ();
			MasterAudio.PlaySoundAndForget ("DoorUnlock");
			RefreshLayers ();
			RefreshUI ();
			if (ev.actor.IsHero)
			{
				if (ev.didHaveKey)
					console.Add (L10N.GetText ("console.hero_unlocked_door_with_key"));
				else
					console.Add (L10N.GetText ("console.hero_lockpick_unlocked"));
			}
		}

		public void HandleEvent (StageActorPickedLockEvent ev)
		{
			MasterAudio.PlaySoundAndForget ("DoorPick");
			if (ev.actor.IsHero)
			{
				// The meter goes from the previous fraction to the new one. For example, 2 to 3
				// with goal 5 animates from 0.4 to 0.6.
				doorObjects[ev.doorPos.y * stage.Map.Width + ev.doorPos.x].DisplayLockPickMeter (((float)ev.prevValue) / ev.goal, ((float)ev.newValue) / ev.goal);
				if (ev.prevValue == 0)
					console.Add (L10N.GetText ("console.hero_lockpick_started"));

                if (ev.prevValue == 0)
                    TrackFTUE("lock_pick_door");
                if (ev.newValue >= ev.goal)
                    TrackFTUE("lock_pick_door_fully");
            }
		}

		public void HandleEvent (StageBombExplodedEvent ev)
		{
			// targetActors and targetDamage are parallel arrays; actors without an animator are
			// skipped.
			for (int i=0; i<ev.targetActors.Length; i++)
			{
				Actor actor = ev.targetActors[i];
				int damage = ev.targetDamage[i];
				/* Damage already done. This just refreshes the UI. */
				if (actorObjects.ContainsKey (actor.Id))
				{
					ActorAnimator anim = actorObjects[actor.Id];
					if (damage > 0)
					{
						anim.TakeDamage ();
						if (actor.IsHero)
							GetEffects.Instance.Spawn (new Vector3 (actor.Position.x + 0.5f, actor.Position.y + 0.5f, 0), GetIcon.HPNegative, -damage, true, false, 0.0f);
						else
						{
							anim.DisplayHP (actor.HP, actor.MaxHP, damage);
							GetEffects.Instance.Spawn (new Vector3 (actor.Position.x + 0.5f, actor.Position.y + 0.5f, 0), GetIcon.MonsterDamage, -damage, false, false, 0.0f);
						}
					}
				}
			}
			if (ev.visualExplosion)
			{
				// Spawns one explosion per walkable tile inside the circle, with its distance from
				// the centre and a flag for the centre tile.
				foreach (IntVec2 p in CircleUtil.Bounds (ev.range, ev.position))
				{
					if (CircleUtil.Contains (ev.range, p-ev.position) && Tile.IsWalkable (stage.Map.Get (p)))
					{
						float dist = new Vector2 (ev.position.x-p.x, ev.position.y-p.y).magnitude;
						BombExplosion.Spawn (bombExplosionPrefab, effectsRoot, new Vector3 (p.x + 0.5f, p.y + 0.5f, 0), dist, p == ev.position);
					}
				}
				// A range above 2 selects the large explosion sound.
				if (ev.range > 2)
					MasterAudio.PlaySoundAndForget ("UseBomb", 1.0f, null, 0.00f, "BombLarge");	// Play immediately would not work here
				else
					MasterAudio.PlaySoundAndForget ("UseBomb", 1.0f, null, 0.00f, "BombSmall");	// Play immediately would not work here
			}
		}

		/// <summary>
		/// Brings the smoke tiles in line with the stage by scanning every map tile. Tiles without
		/// smoke stop and lose their SmokeBomb, existing ones are refreshed, and new ones are
		/// spawned; fadeInNewTiles is false on stage entry and true for smoke events.
		/// </summary>
		void RefreshSmokeBombs (bool fadeInNewTiles)
		{
			foreach (IntVec2 p in stage.Map.Bounds)
			{
				int mapIndex = p.y * stage.Map.Width + p.x;
				SmokeBomb smokeBomb;
				smokeBombs.TryGetValue (mapIndex, out smokeBomb);
				SmokeEffect effect = stage.GetTopmostSmokeEffectAt (p);
				if (effect == null)
				{
					/* There should be no bomb anymore here. */
					if (smokeBomb != null)
					{
						smokeBomb.Stop ();
						smokeBombs.Remove (mapIndex);
						smokeBomb = null;
					}
				}
				else
				{
					// The "Top" variant is used when the tile above is not covered by smoke. Gas
					// variants mark smoke that deals damage.
					bool hasFogAbove = !stage.IsPositionCoveredBySmoke (p+new IntVec2 (0, 1));
					SmokeBomb.TileType tileType;
					if (effect.Damage > 0)
						tileType = hasFogAbove ? SmokeBomb.TileType.GasTop : SmokeBomb.TileType.Gas;
					else
						tileType = hasFogAbove ? SmokeBomb.TileType.NormalTop : SmokeBomb.TileType.Normal;
					// Euclidean distance from the smoke centre. For example, centre (5,5) and tile
					// (8,9) give 5.
					float dist = Mathf.Sqrt ((effect.Center - p).sqrMagnitude);
					if (smokeBomb != null)
					{
						smokeBomb.Refresh (dist, effect.MaxRadius, tileType);
					}
					else
					{
						smokeBomb = SmokeBomb.Spawn (smokeBombPrefab, effectsRoot, new Vector3 (p.x + 0.5f, p.y + 0.5f, 0), dist, effect.MaxRadius, tileType, fadeInNewTiles);
						smokeBombs.Add (mapIndex, smokeBomb);
					}
				}
			}
		}

		public void HandleEvent (StageSmokeBombEvent ev)
		{
			RefreshSmokeBombs (true);
			if (ev.range > 2)
			{
				MasterAudio.PlaySoundAndForget ("UseBomb", 1.0f, null, 0.00f, "SmokeLarge");	// Play immediately would not work here
				MasterAudio.PlaySoundAndForget ("UseBomb", 0.8f, null, 0.00f, "BombSmall");		// Play immediately would not work here
			}
			else
			{
				MasterAudio.PlaySoundAndForget ("UseBomb", 1.0f, null, 0.00f, "SmokeSmall");	// Play immediately would not work here
			}
		}

		public void HandleEvent (StageSmokeBombDispersedEvent ev)
		{
			RefreshSmokeBombs (true);
		}

		public void HandleEvent (StageActorSpeechEvent ev)
		{
			if (ev.actor.HP <= 0)
				return;

			// Random.value lies in [0,1], so with a chance of 0.25 roughly a quarter of the
			// allowed speech events show a bubble.
			if (UnityEngine.Random.value > stage.GameConfig.Ivariables.monster_speech_chance)
				return;

			if (!dialogs.CanOpenNewSpeechBubble ())
				return;

			if (!camCtl.IsOnScreen (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0)))
				return;

			// The key is the race id plus a suffix for the event. Events without a case leave key
			// null, and no bubble is shown.
			string key = null;
			switch (ev.speechEvent)
			{
				case StageActorSpeechEvent.Event.MonsterAttackHero:
					key = ev.actor.RaceId + ".speech_attack";
					break;
				case StageActorSpeechEvent.Event.MonsterEnterFleeState:
					key = ev.actor.RaceId + ".speech_flee";
					break;
				case StageActorSpeechEvent.Event.MonsterEnterRoamState:
					key = ev.actor.RaceId + ".speech_roam";
					break;
				case StageActorSpeechEvent.Event.MonsterHurtByHero:
					key = ev.actor.RaceId + ".speech_hurt";
					break;
				case StageActorSpeechEvent.Event.MonsterNoticeHero:
					key = ev.actor.RaceId + ".speech_notice";
					break;
			}
			// A bubble appears only when L10N has the key and its text is not empty.
			if (!String.IsNullOrEmpty (key) && L10N.ContainsKey (key))
			{
				string text = L10N.GetText (key);
				if (!String.IsNullOrEmpty (text))
				{
					ActorAnimator anim = actorObjects[ev.actor.Id];
					dialogs.OpenSpeechBubble (anim.transform, Vector3.zero, ev.actor, L10N.GetText (key));
				}
			}
		}

		/// <summary>
		/// An attack on an empty tile plays the attack animation. For the hero it also plays the
		/// miss sounds and flashes the melee weapons.
		/// </summary>
		public void HandleEvent (StageActorAttackedEmptySpaceEvent ev)
		{
			attackAnimation (ev.actor, ev.tgtPos, false);
			if (ev.actor.IsHero)
			{
				PlayMeleeAttackSoundsForHero (AttackResult.Miss);
				if (!stage.Hero.Weapons.IsSlotEmpty(0) && !GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(0).Config) && !GameConfigHelper.IsShield(stage.Hero.Weapons.Get(0).Config))
					dock.FlashWeapon1 ("Attack");
				if (!stage.Hero.Weapons.IsSlotEmpty(1) && !GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(1).Config) && !GameConfigHelper.IsShield(stage.Hero.Weapons.Get(1).Config))
					dock.FlashWeapon2 ("Attack");
			}
		}

		/// <summary>
		/// Animates the attacker and the target's reaction: damage for hits and criticals, and a
		/// block animation for blocks. Then it plays sounds, runs the melee tutorial and analytics,
		/// and writes the console line.
		/// </summary>
		public void HandleEvent (StageActorAttackedEvent ev)
		{
			attackAnimation (ev.actor, ev.target.Position, ev.result == AttackResult.CriticalHit);
			if (actorObjects.ContainsKey (ev.target.Id))
			{
				ActorAnimator anim = actorObjects[ev.target.Id];
				if (ev.result == AttackResult.Hit || ev.result == AttackResult.CriticalHit)
				{
					anim.TakeDamage ((ev.target.Position - ev.actor.Position).normalized);
					if (ev.target.IsHero)
						GetEffects.Instance.Spawn (new Vector3 (ev.target.Position.x + 0.5f, ev.target.Position.y + 0.5f, 0), GetIcon.HPNegative, -ev.damage, true, ev.result == AttackResult.CriticalHit, 0);
					else
					{
						anim.DisplayHP (ev.target.HP, ev.target.MaxHP, ev.damage);
						GetEffects.Instance.Spawn (new Vector3 (ev.target.Position.x + 0.5f, ev.target.Position.y + 0.5f, 0), GetIcon.MonsterDamage, -ev.damage, false, ev.result == AttackResult.CriticalHit, 0);
					}
				}
				else if (ev.result == AttackResult.Blocked)
				{
					// The block animation is chosen by rows only: a target above the attacker
					// blocks down, one below blocks up.
					if (ev.target.Position.y > ev.actor.Position.y)
						anim.BlockAttackDown ();
					else if (ev.target.Position.y < ev.actor.Position.y)
						anim.BlockAttackUp ();
					else
						anim.BlockAttack ();
				}
			}
			if (ev.actor.IsHero)
			{
				PlayMeleeAttackSoundsForHero (ev.result);
				if (!stage.Hero.Weapons.IsSlotEmpty(0) && !GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(0).Config) && !GameConfigHelper.IsShield(stage.Hero.Weapons.Get(0).Config))
					dock.FlashWeapon1 ("Attack");
				if (!stage.Hero.Weapons.IsSlotEmpty(1) && !GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(1).Config) && !GameConfigHelper.IsShield(stage.Hero.Weapons.Get(1).Config))
					dock.FlashWeapon2 ("Attack");
				// The second melee tutorial step marks the tutorial completed when its turn comes,
				// and is skipped if the target has died by then.
				if (!stage.Hero.HasCompletedTutorial (Tutorial.melee_attack))
				{
					dialogs.ClearTopModelessQueue ();
					dialogs.EnqueueTopModeless ("melee2", delegate()
					{
						this.stage.Hero.SetTutorialCompleted (Tutorial.melee_attack);
						if (ev.target.HP <= 0)
							return null;
						dialogs.OpenModelessMessage (L10N.GetText("tutorial.melee.title2"), L10N.GetText("tutorial.melee.body2"));
						return dialogs.modelessMessage.gameObject;
					});
				}
                TrackFTUE("attack_monster");
                if (ev.target.HP <= 0)
                    TrackFTUE("kill_monster");
            }
			else if (ev.target.IsHero)
			{
				MasterAudio.PlaySoundAndForget ("FistAttack", 0.5f);		// Play immediately would not work here
				if (ev.result == AttackResult.Hit || ev.result == AttackResult.CriticalHit)
				{
					MasterAudio.PlaySoundAndForget ("FistHit", 0.5f, 1.0f, 0.1f);		// Play immediately would not work here
					MasterAudio.PlaySoundAndForget ("HeroDamage", 1.0f, 1.0f, 0.3f);	// Play immediately would not work here
				}
				else if (ev.result == AttackResult.Blocked)
				{
					MasterAudio.PlaySoundAndForget ("FistBlock", 0.5f, 1.0f, 0.1f);		// Play immediately would not work here
				}
                TrackFTUE("monster_attacked_hero");
                if (ev.target.HP <= 0)
                    TrackFTUE("monster_killed_hero");
            }
			RefreshUI ();
			AddAttackTextToConsole (ev.result, ev.actor, ev.target, ev.damage, "hit");
		}

		/// <summary>
		/// A melee weapon in either slot selects sword sounds, or the torch handle sound when a
		/// torch is held; otherwise fist sounds are used. Criticals also play the lucky sound.
		/// </summary>
		void PlayMeleeAttackSoundsForHero (AttackResult attackResult)
		{
			// && binds tighter than ||, so a melee weapon in either slot is enough.
			bool holdingWeapon = !stage.Hero.Weapons.IsSlotEmpty(0) && GameConfigHelper.IsMeleeWeapon(stage.Hero.Weapons.Get(0).Config) || !stage.Hero.Weapons.IsSlotEmpty(1) && GameConfigHelper.IsMeleeWeapon(stage.Hero.Weapons.Get(1).Config);
			if (!holdingWeapon)
			{
				MasterAudio.PlaySoundAndForget ("FistAttack");		// Play immediately would not work here
				if (attackResult == AttackResult.Hit || attackResult == AttackResult.CriticalHit)
					MasterAudio.PlaySoundAndForget ("FistHit", 1.0f, 1.0f, 0.1f);		// Play immediately would not work here
				else if (attackResult == AttackResult.Blocked)
					MasterAudio.PlaySoundAndForget ("FistBlock", 1.0f, 1.0f, 0.1f);		// Play immediately would not work here
			}
			else
			{
				if (stage.Hero.HasTorch ())
					MasterAudio.PlaySoundAndForget ("TorchHandle");		// Play immediately would not work here
				else
					MasterAudio.PlaySoundAndForget ("SwordAttack");		// Play immediately would not work here
				if (attackResult == AttackResult.Hit || attackResult == AttackResult.CriticalHit)
					MasterAudio.PlaySoundAndForget ("SwordHit", 1.0f, 1.0f, 0.1f);		// Play immediately would not work here
				else if (attackResult == AttackResult.Blocked)
					MasterAudio.PlaySoundAndForget ("SwordBlock", 1.0f, 1.0f, 0.1f);	// Play immediately would not work here
			}
			if (attackResult == AttackResult.CriticalHit)
				MasterAudio.PlaySoundAndForget ("HeroLuckyAttack");		// Play immediately would not work here
		}

		/// <summary>
		/// Turns the shooter and updates in-range markers and the ranged tutorial at once. Damage
		/// display, console text and hit sounds wait for the projectile's arrival callback.
		/// </summary>
		public void HandleEvent (StageActorShotEvent ev)
		{
			actorObjects[ev.actor.Id].SetHeading (ev.actor.Heading);
			if (ev.actor.IsBoss)
				actorObjects[ev.actor.Id].Shoot ();
			RefreshUI ();

			if (ev.actor.IsHero)
			{
				foreach (Actor actor in stage.Actors)
				{
					if (actor.HP <= 0 || actor.IsHero || !actorObjects.ContainsKey (actor.Id))
						continue;
					actorObjects[actor.Id].SetInRangeIndicator (ShootAction.CanShoot (stage, ev.actor, actor));
				}
				if (!stage.Hero.Weapons.IsSlotEmpty(0) && GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(0).Config))
					dock.FlashWeapon1 ("Attack");
				if (!stage.Hero.Weapons.IsSlotEmpty(1) && GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(1).Config))
					dock.FlashWeapon2 ("Attack");
				/* hide this tutorial after player has used ranged weapon */
				if (!stage.Hero.HasCompletedTutorial (Tutorial.ranged1))
				{
					// Shooting completes only the ranged tutorial whose caption was shown; if the
					// pending one was never displayed, nothing is marked.
					if (displayedRangedAttackTutorial == 1)
						stage.Hero.SetTutorialCompleted (Tutorial.ranged1);
				}
				else if (!stage.Hero.HasCompletedTutorial (Tutorial.ranged2))
				{
					if (displayedRangedAttackTutorial == 2)
						stage.Hero.SetTutorialCompleted (Tutorial.ranged2);
				}
				dialogs.rangedAttackTutorial.gameObject.SetActive (false);
			}

			if (ev.actor.IsHero || ev.target.IsHero)
				MasterAudio.PlaySoundAndForget ("RangedAttack");		// Play immediately would not work here

			GameObject projectilePrefab = GetAmmoDesc (ev.ammoType).projectilePrefab;
			// The callback returns when the stage ended during the flight. Animators are checked
			// again because the target may have lost its animator.
			Projectile.Spawn (projectilePrefab, effectsRoot, cam, flares, ev.actor.Position, ev.target, IntVec2.zero, ev.result, delegate {
				if (this.stage == null)
					return;

				AddAttackTextToConsole (ev.result, ev.actor, ev.target, ev.damage, "shot");
				if (actorObjects.ContainsKey (ev.target.Id))
				{
					ActorAnimator anim = actorObjects[ev.target.Id];
					if (ev.result == AttackResult.Hit || ev.result == AttackResult.CriticalHit)
					{
						if (ev.target.HP > 0)
							anim.TakeDamage ((ev.target.Position - ev.actor.Position).normalized);
						if (ev.target.IsHero)
							GetEffects.Instance.Spawn (new Vector3 (ev.target.Position.x + 0.5f, ev.target.Position.y + 0.5f, 0), GetIcon.HPNegative, -ev.damage, true, ev.result == AttackResult.CriticalHit, 0);
						else
						{
							if (ev.target.HP > 0)
								anim.DisplayHP (ev.target.HP, ev.target.MaxHP, ev.damage);
							GetEffects.Instance.Spawn (new Vector3 (ev.target.Position.x + 0.5f, ev.target.Position.y + 0.5f, 0), GetIcon.MonsterDamage, -ev.damage, false, ev.result == AttackResult.CriticalHit, 0);
						}
					}
					else if (ev.result == AttackResult.Blocked)
					{
                        // Ranged blocks compare distances: a horizontal distance at least as large
                        // as the vertical one gives the side block. For example, dx 3 and dy 2
                        // gives BlockAttack.
                        if (Math.Abs(ev.target.Position.x - ev.actor.Position.x) >= Math.Abs(ev.target.Position.y - ev.actor.Position.y))
                            anim.BlockAttack();
                        else if (ev.target.Position.y > ev.actor.Position.y)
                            anim.BlockAttackDown();
                        else
                            anim.BlockAttackUp();
					}
				}
				if (ev.actor.IsHero || ev.target.IsHero)
				{
					if (ev.result == AttackResult.Hit || ev.result == AttackResult.CriticalHit)
						MasterAudio.PlaySoundAndForget ("RangedHit", 1.0f, 1.0f, 0.1f);		// Play immediately would not work here
					else if (ev.result == AttackResult.Blocked)
						MasterAudio.PlaySoundAndForget ("RangedBlock", 1.0f, 1.0f, 0.1f);	// Play immediately would not work here
				}
				// When the hero blocks a shot, every shield slot flashes, and the clothing slot
				// flashes too if it is filled.
				if (ev.target.IsHero && ev.result == AttackResult.Blocked)
				{
					if (!stage.Hero.Weapons.IsSlotEmpty(0) && !GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(0).Config) && GameConfigHelper.IsShield(stage.Hero.Weapons.Get(0).Config))
						dock.FlashWeapon1 ("Block");
					if (!stage.Hero.Weapons.IsSlotEmpty(1) && !GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(1).Config) && GameConfigHelper.IsShield(stage.Hero.Weapons.Get(1).Config))
						dock.FlashWeapon2 ("Block");
					if (!stage.Hero.Clothing.IsSlotEmpty(0))
						dock.FlashClothing ("Block");
				}
			}, null);
		}

		/// <summary>
		/// The shot has no target actor, so the projectile flies to the target tile and has no
		/// arrival callback.
		/// </summary>
		public void HandleEvent (StageActorShotEmptySpaceEvent ev)
		{
			actorObjects[ev.actor.Id].SetHeading (ev.actor.Heading);
			if (ev.actor.IsBoss)
				actorObjects[ev.actor.Id].Shoot ();
			RefreshUI ();

			if (ev.actor.IsHero)
			{
				foreach (Actor actor in stage.Actors)
				{
					if (actor.HP <= 0 || actor.IsHero || !actorObjects.ContainsKey (actor.Id))
						continue;
					actorObjects[actor.Id].SetInRangeIndicator (ShootAction.CanShoot (stage, ev.actor, actor));
				}
				if (!stage.Hero.Weapons.IsSlotEmpty(0) && GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(0).Config))
					dock.FlashWeapon1 ("Attack");
				if (!stage.Hero.Weapons.IsSlotEmpty(1) && GameConfigHelper.IsRangedWeapon(stage.Hero.Weapons.Get(1).Config))
					dock.FlashWeapon2 ("Attack");
				dialogs.rangedAttackTutorial.gameObject.SetActive (false);
			}

			if (ev.actor.IsHero)
				MasterAudio.PlaySoundAndForget ("RangedAttack");		// Play immediately would not work here

			GameObject projectilePrefab = GetAmmoDesc (ev.ammoType).projectilePrefab;
			Projectile.Spawn (projectilePrefab, effectsRoot, cam, flares, ev.actor.Position, null, ev.tgtPos, AttackResult.Hit, null, null);
		}

		/// <summary>
		/// Turns the thrower and updates in-range markers now; damage display, console text and
		/// sounds wait for the projectile to arrive.
		/// </summary>
		public void HandleEvent (StageActorThrewItemEvent ev)
		{
			actorObjects[ev.actor.Id].SetHeading (ev.actor.Heading);
			RefreshUI ();
			if (ev.actor.IsHero)
			{
				foreach (Actor actor in stage.Actors)
				{
					if (!actorObjects.ContainsKey (actor.Id) || actor.HP <= 0 || actor.IsHero)
						continue;
					actorObjects[actor.Id].SetInRangeIndicator (ShootAction.CanShoot (stage, ev.actor, actor));
				}
			}

			if (ev.actor.IsHero || ev.target.IsHero)
			{
				if (GameConfigHelper.IsBurningTorch (ev.item.Config))
					MasterAudio.PlaySoundAndForget ("TorchHandle");		// Play immediately would not work here
				else
					MasterAudio.PlaySoundAndForget ("RangedAttack");	// Play immediately would not work here
			}

			Projectile.Spawn (projectileThrownItemPrefab, effectsRoot, cam, flares, ev.actor.Position, ev.target, IntVec2.zero, ev.result, delegate {
				if (this.stage == null)
					return;
				AddAttackTextToConsole (ev.result, ev.actor, ev.target, ev.damage, "threw_item_at");
				if (ev.result == AttackResult.Hit || ev.result == AttackResult.CriticalHit)
				{
					if (actorObjects.ContainsKey (ev.target.Id))
					{
						ActorAnimator anim = actorObjects[ev.target.Id];
						if (ev.target.HP > 0)
							anim.TakeDamage ((ev.target.Position - ev.actor.Position).normalized);
						if (ev.target.IsHero)
							GetEffects.Instance.Spawn (new Vector3 (ev.target.Position.x + 0.5f, ev.target.Position.y + 0.5f, 0), GetIcon.HPNegative, -ev.damage, true, ev.result == AttackResult.CriticalHit, 0);
						else
						{
							if (ev.target.HP > 0)
								anim.DisplayHP (ev.target.HP, ev.target.MaxHP, ev.damage);
							GetEffects.Instance.Spawn (new Vector3 (ev.target.Position.x + 0.5f, ev.target.Position.y + 0.5f, 0), GetIcon.MonsterDamage, -ev.damage, false, ev.result == AttackResult.CriticalHit, 0);
						}

						if (ev.actor.IsHero || ev.target.IsHero)
						{
							if (ev.result == AttackResult.Hit || ev.result == AttackResult.CriticalHit)
								MasterAudio.PlaySoundAndForget ("RangedHit", 1.0f, 1.0f, 0.1f);		// Play immediately would not work here
							else if (ev.result == AttackResult.Blocked)
								MasterAudio.PlaySoundAndForget ("RangedBlock", 1.0f, 1.0f, 0.1f);	// Play immediately would not work here
						}
					}
				}
			}, Icons.Instance.itemSprites.Get (ev.item.Config.id));
		}

		/// <summary>
		/// Builds the console key from the attacker, the target and attackVerb. For example, the
		/// hero shooting a monster for a hit uses "console.hero_shot_monster"; miss and block keys
		/// do not contain the verb.
		/// </summary>
		public void AddAttackTextToConsole (AttackResult result, Actor actor, Actor target, int damage, string attackVerb)
		{
			if (actor.IsHero && target.IsHero)
			{
				switch (result)
				{
					case AttackResult.CriticalHit:
						this.console.Add (L10N.GetText ("console.hero_" + attackVerb + "_hero_critical"), Console.Extra (ConsoleExtra.DamageToHero, damage));
						break;
					case AttackResult.Hit:
						this.console.Add (L10N.GetText ("console.hero_" + attackVerb + "_hero"), Console.Extra (ConsoleExtra.DamageToHero, damage));
						break;
					case AttackResult.Miss:
						this.console.Add (L10N.GetText ("console.hero_missed_hero"));
						break;
					case AttackResult.Blocked:
						this.console.Add (L10N.GetText ("console.hero_blocked_hero"));
						break;
				}
			}
			else if (actor.IsHero)
			{
				switch (result)
				{
					case AttackResult.CriticalHit:
						this.console.Add (L10N.GetText ("console.hero_" + attackVerb + "_monster_critical", GetMonsterName (target)), Console.Extra (ConsoleExtra.DamageFromHero, damage));
						break;
					case AttackResult.Hit:
						this.console.Add (L10N.GetText ("console.hero_" + attackVerb + "_monster", GetMonsterName (target)), Console.Extra (ConsoleExtra.DamageFromHero, damage));
						break;
					case AttackResult.Miss:
						this.console.Add (L10N.GetText ("console.hero_missed_monster", GetMonsterName (target)));
						break;
					case AttackResult.Blocked:
						this.console.Add (L10N.GetText ("console.monster_blocked_hero", GetMonsterName (target)));
						break;
				}
			}
			else if (target.IsHero)
			{
				switch (result)
				{
					case AttackResult.CriticalHit:
						this.console.Add (L10N.GetText ("console.monster_" + attackVerb + "_hero_critical", GetMonsterName (actor)), Console.Extra (ConsoleExtra.DamageToHero, damage));
						break;
					case AttackResult.Hit:
						this.console.Add (L10N.GetText ("console.monster_" + attackVerb + "_hero", GetMonsterName (actor)), Console.Extra (ConsoleExtra.DamageToHero, damage));
						break;
					case AttackResult.Miss:
						this.console.Add (L10N.GetText ("console.monster_missed_hero", GetMonsterName (actor)));
						break;
					case AttackResult.Blocked:
						this.console.Add (L10N.GetText ("console.hero_blocked_monster", GetMonsterName (actor)));
						break;
				}
			}
			else
			{
				switch (result)
				{
					case AttackResult.CriticalHit:
						this.console.Add (L10N.GetText ("console.monster_" + attackVerb + "_monster_critical", GetMonsterName (actor), GetMonsterName (target)), Console.Extra (ConsoleExtra.DamageFromMonster, damage));
						break;
					case AttackResult.Hit:
						this.console.Add (L10N.GetText ("console.monster_" + attackVerb + "_monster", GetMonsterName (actor), GetMonsterName (target)), Console.Extra (ConsoleExtra.DamageFromMonster, damage));
						break;
					case AttackResult.Miss:
						this.console.Add (L10N.GetText ("console.monster_missed_monster", GetMonsterName (actor), GetMonsterName (target)));
						break;
					case AttackResult.Blocked:
						this.console.Add (L10N.GetText ("console.monster_blocked_monster", GetMonsterName (actor), GetMonsterName (target)));
						break;
				}
			}
		}

		public void HandleEvent (StageActorCastSpellOnAreaEvent ev)
		{
			if (ev.actor.IsHero)
			{
				if (ev.result == SpellCastResult.Success)
				{
					MasterAudio.PlaySoundAndForget ("SpellSuccess");		// Play immediately would not work here
					this.console.Add (L10N.GetText ("console.hero_cast_spell", L10N.GetText (ev.spellCfg.id)));
				}
				else if (ev.result == SpellCastResult.Fail)
				{
					MasterAudio.PlaySoundAndForget ("SpellFail");		// Play immediately would not work here
					this.console.Add (L10N.GetText ("console.hero_failed_to_cast_spell", L10N.GetText (ev.spellCfg.id)));
				}
			}
			// The cast effect always plays at the caster, fail or not.
			GameObject animPrefab = ev.result == SpellCastResult.Fail ? spellFailAnimPrefab : spellSuccessOrDeflectAnimPrefab;
			GameObject instance = ObjectPool.Instance.RequestObject (animPrefab);
			instance.SetActive (true);
			instance.transform.parent = effectsRoot;
			instance.transform.localPosition = new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0);
		}

		/// <summary>
		/// A failed cast resolves at once. A success or a deflection first sends a projectile, with
		/// a deflection shown as a blocked attack, and resolves on arrival.
		/// </summary>
		public void HandleEvent (StageActorCastSpellOnActorEvent ev)
		{
			GameObject animPrefab = ev.result == SpellCastResult.Fail ? spellFailAnimPrefab : spellSuccessOrDeflectAnimPrefab;
			GameObject instance = ObjectPool.Instance.RequestObject (animPrefab);
			instance.SetActive (true);
			instance.transform.parent = effectsRoot;
			instance.transform.localPosition = new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0);

			if (ev.result != SpellCastResult.Fail)
			{
				GameObject projectilePrefab = projectileSpellPrefab;
				if (ev.spellCfg.speciality == ItemSpeciality.fireball)
					projectilePrefab = projectileFireballPrefab;
				AttackResult attackResult = ev.result == SpellCastResult.Success ? AttackResult.Hit : AttackResult.Blocked;
				Projectile.Spawn (projectilePrefab, effectsRoot, cam, flares, ev.actor.Position, ev.target, IntVec2.zero, attackResult, delegate {
					ActorCastSpellOnActorHelper (ev);
				}, null);
			}
			else
			{
				ActorCastSpellOnActorHelper (ev);
			}
		}

		/// <summary>
		/// Shows the result at the target: damage only for successful damaging spells, and a block
		/// animation for deflections, picked like ranged blocks. Then it plays the hero's sounds
		/// and writes the console text for each caster and target combination.
		/// </summary>
		void ActorCastSpellOnActorHelper (StageActorCastSpellOnActorEvent ev)
		{
			if (actorObjects.ContainsKey (ev.target.Id))
			{
				ActorAnimator anim = actorObjects[ev.target.Id];
				if (ev.result == SpellCastResult.Success)
				{
					if (ev.damage > 0)
					{
						if (ev.target.HP > 0)
							anim.TakeDamage ((ev.target.Position - ev.actor.Position).normalized);
						if (ev.target.IsHero)
							GetEffects.Instance.Spawn (new Vector3 (ev.target.Position.x + 0.5f, ev.target.Position.y + 0.5f, 0), GetIcon.HPNegative, -ev.damage, true, false, 0.0f);
						else
						{
							if (ev.target.HP > 0)
								anim.DisplayHP (ev.target.HP, ev.target.MaxHP, ev.damage);
							GetEffects.Instance.Spawn (new Vector3 (ev.target.Position.x + 0.5f, ev.target.Position.y + 0.5f, 0), GetIcon.MonsterDamage, -ev.damage, false, false, 0.0f);
						}
					}
				}
				else if (ev.result == SpellCastResult.Deflected)
				{
					if (Math.Abs (ev.target.Position.x - ev.actor.Position.x) >= Math.Abs (ev.target.Position.y - ev.actor.Position.y))
						anim.BlockSpell ();
					else if (ev.target.Position.y > ev.actor.Position.y)
						anim.BlockSpellDown ();
					else
						anim.BlockSpellUp ();
				}
			}
			if (ev.actor.IsHero)
			{
				if (ev.result == SpellCastResult.Success)
					MasterAudio.PlaySoundAndForget ("SpellSuccess");		// Play immediately would not work here
				else if (ev.result == SpellCastResult.Deflected)
					MasterAudio.PlaySoundAndForget ("SpellDeflect");		// Play immediately would not work here
				else
					MasterAudio.PlaySoundAndForget ("SpellFail");			// Play immediately would not work here
			}
			// Hero on monster, hero on hero, and monster on hero each have their own console keys.
			// Spells between monsters write nothing.
			if (ev.actor.IsHero && !ev.target.IsHero)
			{
				if (ev.result == SpellCastResult.Success)
				{
					if (ev.damage > 0)
						this.console.Add (L10N.GetText ("console.hero_cast_spell_at_monster", L10N.GetText (ev.spellCfg.id), GetMonsterName (ev.target)), Console.Extra (ConsoleExtra.DamageFromHero, ev.damage));
					else
						this.console.Add (L10N.GetText ("console.hero_cast_spell_at_monster", L10N.GetText (ev.spellCfg.id), GetMonsterName (ev.target)));
				}
				else if (ev.result == SpellCastResult.Fail)
				{
					this.console.Add (L10N.GetText ("console.hero_failed_to_cast_spell", L10N.GetText (ev.spellCfg.id)));
				}
				else if (ev.result == SpellCastResult.Deflected)
				{
					this.console.Add (L10N.GetText ("console.monster_deflected_spell_from_hero", GetMonsterName (ev.target), L10N.GetText (ev.spellCfg.id)));
				}
			}
			else if (ev.actor.IsHero)
			{
				if (ev.result == SpellCastResult.Success)
				{
					if (ev.damage > 0)
						this.console.Add (L10N.GetText ("console.hero_cast_spell", L10N.GetText (ev.spellCfg.id)), Console.Extra (ConsoleExtra.DamageToHero, ev.damage));
					else
						this.console.Add (L10N.GetText ("console.hero_cast_spell", L10N.GetText (ev.spellCfg.id)));
				}
				else if (ev.result == SpellCastResult.Fail)
				{
					this.console.Add (L10N.GetText ("console.hero_failed_to_cast_spell", L10N.GetText (ev.spellCfg.id)));
				}
			}
			else if (ev.target.IsHero)
			{
				if (ev.result == SpellCastResult.Success)
				{
					if (ev.damage > 0)
						this.console.Add (L10N.GetText ("console.monster_cast_spell_at_hero", GetMonsterName (ev.actor), L10N.GetText (ev.spellCfg.id)), Console.Extra (ConsoleExtra.DamageToHero, ev.damage));
					else
						this.console.Add (L10N.GetText ("console.monster_cast_spell_at_hero", GetMonsterName (ev.actor), L10N.GetText (ev.spellCfg.id)));
				}
				else if (ev.result == SpellCastResult.Deflected)
				{
					this.console.Add (L10N.GetText ("console.hero_deflected_spell_from_monster", L10N.GetText (ev.spellCfg.id), GetMonsterName (ev.actor)));
				}
			}
		}

		public void HandleEvent (StageMonsterChangedActionStateEvent ev)
		{
			actorObjects[ev.actor.Id].SetActionStateIndicator (ev.actor.MonsterState.ActionState);
		}

		public void HandleEvent (StageVisibilityChangedEvent ev)
		{
			visibilityLayer.Refresh (stage, ev.newVisibleTiles);
			visibilityLayer2.Refresh (stage);
		}

		/// <summary>
		/// Handles the hero stepping onto items. The list is copied and sorted by descending level,
		/// leaving the event's array untouched, and a loot popup, cursor and sound are shown unless
		/// only ammo was picked up.
		/// </summary>
		public void HandleEvent (StageActorFoundItemsEvent ev)
		{
			if (!ev.actor.IsHero)
				return;

			Item[] pickableItems = new Item[ev.pickableItems.Length];
            System.Array.Copy (ev.pickableItems, pickableItems, ev.pickableItems.Length);
            System.Array.Sort (pickableItems, (Item a, Item b) => { return b.Config.level - a.Config.level; });
            bool chestContainsMessageFromDevelopers = false;
            // An item with this id in the find opens the developers' message dialog.
            for (int i=0; i<ev.pickableItems.Length; i++)
            {
                if (ev.pickableItems[i].ItemId == "item62")
                {
                    chestContainsMessageFromDevelopers = true;
                    break;
                }
            }
            bool displayTutorial = !stage.Hero.HasCompletedTutorial (Tutorial.pick_up_item);
			// Input is reset when a dialog will interrupt, so a held gesture does not carry on
			// into it.
			if (displayTutorial || chestContainsMessageFromDevelopers)
				inputController.Reset ();
            if (chestContainsMessageFromDevelopers)
                dialogs.msgFromDevelopersDialog.Open (null);
            if (!ev.didPickUpAmmo)
            {
                dialogs.OpenItemsFoundIndicator(actorObjects[ev.actor.Id].transform, Vector3.zero, ev.actor, pickableItems, stage.GameConfig.Ivariables.loot_preview_popup_close_delay, delegate
                {
                    // The indicator tutorial opens after the popup closes, and only if the full
                    // items dialog is not open.
                    if (!dialogs.itemsFound.IsOpen && displayTutorial)
                        dialogs.itemsFoundIndicatorTutorial.Open(actorObjects[stage.Hero.Id].transform, Vector3.zero);
                });
            }
			actorObjects[stage.Hero.Id].SetLootCursor (true);
			if (!ev.didPickUpAmmo)
				MasterAudio.PlaySoundAndForget ("UICollectible");

            if (ftue != FTUE.None)
            {
                if (Array.Find(pickableItems, (Item item) => { return GameConfigHelper.IsPotion(item.Config); }) != null)
                    TrackFTUE("find_potion");
                if (Array.Find(pickableItems, (Item item) => { return item.Config.id == "sword1"; }) != null)
                    TrackFTUE("find_swatter");
            }
        }

        /// <summary>
        /// Removes the picked item's animator, then updates the loot dialogs, in-range markers,
        /// HUD, console, sounds, effects, food and pick-up tutorials, and analytics for the hero.
        /// </summary>
        public void HandleEvent (StageActorPickedUpItemEvent ev)
		{
			Vector3 pos = new Vector3 (ev.item.Position.x + 0.5f, ev.item.Position.y + 0.5f, 0);
			ObjectPool.Instance.ReturnObject (itemObjects[ev.item.Id].gameObject);
			itemObjects.Remove (ev.item.Id);

			if (ev.actor.IsHero)
			{
				// Picking up a ranged weapon updates the ammo badges of every other item on the
				// stage with the same item id.
				if (GameConfigHelper.IsRangedWeapon (ev.item.Config))
				{
					/* refresh number displayed on all stage instances of this weapon type */
					foreach (Item otherInstance in stage.Items)
					{
						if (otherInstance.ItemId != ev.item.ItemId || !itemObjects.ContainsKey (otherInstance.Id))
							continue;
						itemObjects[otherInstance.Id].ShowAmmo (GetAmmoDesc (otherInstance.Config.ammo_type).icon5x5, otherInstance.Ammo);
					}
				}
				// With nothing left to pick up, the loot UI closes; otherwise the picked item is
				// replaced in or removed from the open list.
				if (ev.pickableItems.Length == 0)
				{
					dialogs.CloseItemsFoundIndicator ();
					dialogs.CloseItemsFound ();
					actorObjects[stage.Hero.Id].SetLootCursor (false);
				}
				else if (ev.replacedItems != null)
					dialogs.ReplaceInItemsFound (ev.item.Id, ev.replacedItems);
				else
					dialogs.RemoveFromItemsFound (ev.item.Id);
				foreach (Actor actor in stage.Actors)
				{
					if (actor.HP <= 0 || actor.IsHero || !actorObjects.ContainsKey (actor.Id))
						continue;
					actorObjects[actor.Id].SetInRangeIndicator (ShootAction.CanShoot (stage, ev.actor, actor));
				}
				RefreshUI ();
				topHud.Refresh (stage);

				if (ev.item.Config.itemclass == ItemClass.gold)
					console.Add (L10N.GetText ("console.hero_picked_up_gold"), Console.Extra (ConsoleExtra.Gold, ev.item.Gold));
				else if (ev.item.Config.itemclass == ItemClass.food)
					console.Add (L10N.GetText ("console.hero_ate_food", L10N.GetText (ev.item.ItemId)), Console.Extra (ConsoleExtra.Energy, ev.item.Config.energy));
				else if (ev.item.Config.itemclass == ItemClass.chest)
					console.Add (L10N.GetText ("console.hero_picked_up_item", L10N.GetText (ev.item.ItemId)));
				else
					console.Add (L10N.GetText ("console.hero_picked_up_item", L10N.GetText (ev.item.ItemId)));

				if (ev.item.Config.itemclass == ItemClass.gold)
					MasterAudio.PlaySoundAndForget ("CollectGold");					// Play immediately would not work here
				else if (ev.item.Config.itemclass == ItemClass.chest)
				{
					MasterAudio.PlaySoundAndForget ("CollectChest", 1.0f, 1.0f, 0.0f, "Collect1");			// Play immediately would not work here
					MasterAudio.PlaySoundAndForget ("UINewStuff", 1.0f, 1.0f, 0.48f);				// Play immediately would not work here
				}
				else if (ev.item.ItemId == "food1")
				{
					MasterAudio.PlaySoundAndForget ("HeroEat");						// Play immediately would not work here
					MasterAudio.PlaySoundAndForget ("HeroSatisfied", 1.0f, 1.0f, 0.6f);				// Play immediately would not work here
				}
				else if (ev.item.ItemId == "food2")
				{
					MasterAudio.PlaySoundAndForget ("HeroEat");						// Play immediately would not work here
					MasterAudio.PlaySoundAndForget ("HeroSatisfied", 1.0f, 1.0f, 0.6f);				// Play immediately would not work here
				}
				else if (ev.item.ItemId == "food3")
				{
					MasterAudio.PlaySoundAndForget ("HeroEat");						// Play immediately would not work here
					MasterAudio.PlaySoundAndForget ("HeroSatisfied", 1.0f, 1.0f, 0.6f);				// Play immediately would not work here
				}
				if (stage.Hero.HasTorch ())
					StartTorchSound ();

				if (ev.item.Config.itemclass == ItemClass.gold)
				{
					topHud.SetGold (ev.actor.Gold);
					GetEffects.Instance.Spawn (pos, GetIcon.Gold, ev.item.Gold);
				}
				else if (ev.item.Config.itemclass == ItemClass.food)
				{
					GetEffects.Instance.Spawn (pos, GetIcon.Energy, ev.item.Config.energy);
				}
				// Eating food while the food tutorial is showing completes that tutorial.
				if (ev.item.Config.itemclass == ItemClass.food)
				{
					if (dialogs.foodTutorial.gameObject.activeSelf)
						stage.Hero.SetTutorialCompleted (Tutorial.food);

                    // Only food1 to food3 have a first-time tutorial, so tut stays null for other
                    // food.
                    Tutorial? tut = null;
					switch (ev.item.Config.id)
					{
						case "food1":
                            tut = Tutorial.ate_food_1;
							break;
						case "food2":
                            tut = Tutorial.ate_food_2;
							break;
						case "food3":
                            tut = Tutorial.ate_food_3;
							break;
					}
					if (tut != null && !stage.Hero.HasCompletedTutorial ((Tutorial)tut))
					{
						dialogs.EnqueueTopModeless (ev.item.Config.id, delegate ()
						{
							// The tutorial is marked completed when the dialog is actually shown,
							// not when it is queued, and it is skipped if the hero has died by
							// then.
							if (this.stage == null || this.stage.Hero.HP <= 0)
								return null;
                            stage.Hero.SetTutorialCompleted((Tutorial)tut);
                            dialogs.ateFoodTutorial.gameObject.SetActive(true);
							dialogs.ateFoodTutorial.transform.Find ("Box/FoodIcon").GetComponent<ItemIcon> ().itemId = ev.item.Config.id;
							dialogs.ateFoodTutorial.transform.Find ("Box/Energy/EnergyAmount").GetComponent<Text> ().text = ev.item.Config.energy.ToString ();
							dialogs.ateFoodTutorial.transform.Find ("Box/Texts/Caption").GetComponent<Text> ().text = L10N.GetText (String.Format ("tutorial.ate_food.title.{0}", ev.item.Config.id));
							return dialogs.ateFoodTutorial.gameObject;
						});
					}
				}
				// The pick-up tutorial completes on the first equippable pickup while its hint is
				// showing.
				if (itemDragController.DisplayPickUpTutorial)
				{
					if (ev.item.Config.itemclass == ItemClass.clothing || ev.item.Config.itemclass == ItemClass.magic || ev.item.Config.itemclass == ItemClass.weapon || ev.item.Config.itemclass == ItemClass.item)
					{
						itemDragController.DisplayPickUpTutorial = false;
						stage.Hero.SetTutorialCompleted (Tutorial.pick_up_item);
					}
				}
                if (ev.item.Config.itemclass == ItemClass.chest)
                {
                    bool displayChestTutorial = !stage.Hero.HasCompletedTutorial(Tutorial.chest_picked_up);
                    if (displayChestTutorial)
                    {
                        inputController.Reset();
                        dialogs.ClearTopModelessQueue();
                        dialogs.chestPickedUpTutorialDialog.Open(delegate ()
                        {
                            if (this.stage != null)
                                this.stage.Hero.SetTutorialCompleted(Tutorial.chest_picked_up);
                        });
                    }
                }
                if (ftue != FTUE.None)
                {
                    if (GameConfigHelper.IsPotion(ev.item.Config))
                        TrackFTUE("pick_up_potion");
                    else if (ev.item.Config.id == "sword1")
                        TrackFTUE("pick_up_swatter");
                    else if (ev.item.Config.id == "item1")
                        TrackFTUE("pick_up_pebble");
                    else if (GameConfigHelper.IsKey(ev.item.Config))
                        TrackFTUE("pick_up_key");
                }
            }
		}

		/// <summary>
		/// Looks up the visual description for an ammo type. A missing type is logged and the first
		/// array entry is returned instead.
		/// </summary>
		public AmmoDescription GetAmmoDesc (AmmoType ammoType)
		{
			if (!ammoDescDict.ContainsKey (ammoType))
			{
				log.Error ("No ammo desc entry found for "+ammoType.ToString()+".");
				return ammoDescriptions[0];
			}
			return ammoDescDict[ammoType];
		}

		public void HandleEvent (StageActorPickedUpAmmoEvent ev)
		{
			if (!ev.actor.IsHero)
				return;

            AmmoDescription desc = GetAmmoDesc (ev.ammoType);
			GetIcon icon = desc.getIcon;
			ConsoleExtra extra = desc.consoleExtra;

			console.Add (L10N.GetText ("console.hero_picked_up_ammo"), Console.Extra (extra, ev.amount));
			GetEffects.Instance.Spawn (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0), icon, ev.amount, true, false, 0.0f);
			foreach (Actor actor in stage.Actors)
			{
				if (actor.HP <= 0 || actor.IsHero || !actorObjects.ContainsKey (actor.Id))
					continue;
				actorObjects[actor.Id].SetInRangeIndicator (ShootAction.CanShoot (stage, ev.actor, actor));
			}
			/* refresh ammo displayed on stage */
			foreach (Item item in stage.Items)
			{
				// Ammo badges are refreshed only for ranged weapons whose item id matches an
				// equipped hero weapon.
				if (!GameConfigHelper.IsRangedWeapon (item.Config) || !stage.Hero.Weapons.Any ((EquippedItem e) => { return e.Id == item.ItemId; }) || !itemObjects.ContainsKey (item.Id))
					continue;
				itemObjects[item.Id].ShowAmmo (GetAmmoDesc (item.Config.ammo_type).icon5x5, item.Ammo);
			}
			RefreshUI ();
			MasterAudio.PlaySoundAndForget ("UIFoundStuff");
		}

		/// <summary>
		/// Shows the hunger notice when energy drops from above 0 to 0 or below. Otherwise the
		/// low-energy popup appears when energy crosses the threshold: with threshold 20, going
		/// from 22 to 19 opens it, while going from 22 to 0 shows hunger instead.
		/// </summary>
		public void HandleEvent (ActorUsedEnergyEvent ev)
		{
			if (ev.actor.IsHero)
			{
				int displayLowEnergyThreshold = stage.GameConfig.Ivariables.display_low_energy_warning_at;
				if (stage.Hero.HP > 0)
				{
					if (ev.prevEnergy > 0 && stage.Hero.Energy <= 0)
					{
						dialogs.ClearTopModelessQueue ();
						dialogs.EnqueueTopModeless ("hunger", delegate ()
						{
							if (this.stage == null || this.stage.Hero.HP <= 0)
								return null;
							dialogs.hungerNotification.gameObject.SetActive (true);
							MasterAudio.PlaySoundAndForget ("HeroLowHealth");
							return dialogs.hungerNotification.gameObject;
						});
                        Tracking.Instance.Track("out_of_energy", "hero_level", stage.Hero.Level.ToString(), "dungeon", Tracking.DungeonIndex(dungeon.AreaIndex, dungeon.DungeonIndex).ToString(), "stage", stage.DepthInDungeon.ToString());
					}
					else if (ev.prevEnergy > displayLowEnergyThreshold && stage.Hero.Energy <= displayLowEnergyThreshold)
					{
						dialogs.lowEnergyIndicator.Open (actorObjects[stage.Hero.Id].transform, Vector3.zero);
						MasterAudio.PlaySoundAndForget ("HeroLowHealth");
					}
				}
				// Updated whether or not the hero is alive.
				actorObjects[stage.Hero.Id].SetLowEnergyIndicator (stage.Hero.HP > 0 && !(stage.Hero.Energy > displayLowEnergyThreshold));
				RefreshUI ();
			}
		}

		/// <summary>
		/// Gives the dropped item a new animator and refreshes visibility and the UI.
		/// </summary>
		public void HandleEvent (StageActorDroppedItemEvent ev)
		{
			ItemAnimator anim = CreateItemInstance (ev.item);
			anim.SetVisibility (stage.CanSee (stage.Hero, ev.item.Position));
			anim.SetIsLit (stage.Lighting.Get (ev.item.Position));
			itemObjects[ev.item.Id] = anim;
			UpdateVisibility ();
			RefreshUI ();

			// If the hero no longer has any equipped weapon with this item id, the ammo badges on
			// all items with that id are hidden.
			if (ev.actor.IsHero && GameConfigHelper.IsRangedWeapon (ev.item.Config) && !ev.actor.Weapons.Any ((EquippedItem e) => { return e.Id == ev.item.ItemId; }))
			{
				/* hide ammo on stage if player no longer has weapon */
				foreach (Item otherInstance in stage.Items)
				{
					if (otherInstance.ItemId != ev.item.ItemId || !itemObjects.ContainsKey (otherInstance.Id))
						continue;
					itemObjects[otherInstance.Id].HideAmmo ();
				}
			}
			if (ev.actor.IsHero && ev.reason == StageActorDroppedItemEvent.Reason.Attack)
			{
				MasterAudio.PlaySoundAndForget ("DropItem", 1.0f, 1.0f, 0.0f, "ThrowItem");		// Play immediately would not work here
				// Ids starting with "potion" get the glass sound; otherwise the sound depends on
				// the item class.
				if (ev.item.ItemId.StartsWith ("potion"))
					MasterAudio.PlaySoundAndForget ("DropItem", 1.0f, 1.0f, 0.1f, "DropGlass");	// Play immediately would not work here
				else if (ev.item.Config.itemclass == ItemClass.weapon)
					MasterAudio.PlaySoundAndForget ("DropItem", 1.0f, 1.0f, 0.1f, "DropWeapon");// Play immediately would not work here
				else if (ev.item.Config.itemclass == ItemClass.clothing)
					MasterAudio.PlaySoundAndForget ("DropItem", 1.0f, 1.0f, 0.1f, "DropCloth");	// Play immediately would not work here
				else
					MasterAudio.PlaySoundAndForget ("DropItem", 1.0f, 1.0f, 0.1f, "DropItem");	// Play immediately would not work here
			}

			// Dropping the last torch stops the torch loop.
			if (!stage.Hero.HasTorch ())
				StopTorchSound ();
		}

		public void HandleEvent (StageActorUsedItemEvent ev)
		{
			RefreshUI ();
			OnActorUsedItemOnActor (ev.actor, ev.tgtActor, ev.item.Config, false);
		}

		/// <summary>
		/// The stage item's animator goes away only if using the item removed it from the stage.
		/// The loot list updates the same way as for pickups.
		/// </summary>
		public void HandleEvent (StageActorUsedItemFromStageEvent ev)
		{
			if (ev.wasRemovedFromStage)
			{
				ObjectPool.Instance.ReturnObject (itemObjects[ev.item.Id].gameObject);
				itemObjects.Remove (ev.item.Id);
			}
			RefreshUI ();
			if (ev.actor.IsHero)
			{
				if (ev.pickableItems.Length == 0)
				{
					dialogs.CloseItemsFoundIndicator ();
					dialogs.CloseItemsFound ();
					actorObjects[stage.Hero.Id].SetLootCursor (false);
				}
				else if (ev.wasRemovedFromStage)
					dialogs.RemoveFromItemsFound (ev.item.Id);
			}
			OnActorUsedItemOnActor (ev.actor, ev.actor, ev.item.Config, true);
		}

		/// <summary>
		/// Using an item on one's own tile, or any spell, resolves at once. Otherwise a thrown item
		/// flies to the target, and the result is shown when it arrives, provided the stage still
		/// exists.
		/// </summary>
		void OnActorUsedItemOnActor (Actor actor, Actor tgtActor, IItemConfig itemCfg, bool fromStage)
		{
			if (actor.Position == tgtActor.Position || itemCfg.itemclass == ItemClass.magic)
				OnActorUsedItemOnActorResult (actor, tgtActor, itemCfg, fromStage);
			else
			{
				MasterAudio.PlaySoundAndForget ("RangedAttack");	// Play immediately would not work here
				Projectile.Spawn (projectileThrownItemPrefab, effectsRoot, cam, flares, actor.Position, tgtActor, IntVec2.zero, AttackResult.Hit, delegate {
					if (this.stage == null)
						return;
					OnActorUsedItemOnActorResult (actor, tgtActor, itemCfg, fromStage);
				}, Icons.Instance.itemSprites.Get (itemCfg.id));
			}

			if (actor.IsHero)
				dock.CloseInventoryPopups ();
		}

		/// <summary>
		/// For the hero, writes the potion console text and shows a floating gain. The popup shows
		/// the first positive stat in the order hp, strength, agility, brains, energy.
		/// </summary>
		void OnActorUsedItemOnActorResult (Actor actor, Actor tgtActor, IItemConfig itemCfg, bool fromStage)
		{
			if (actor.IsHero)
			{
				if (GameConfigHelper.IsPotion (itemCfg))
				{
					MasterAudio.PlaySoundAndForget ("HeroDrink");					// Play immediately would not work here
					MasterAudio.PlaySoundAndForget ("HeroSatisfied", 1.0f, 1.0f, 0.6f);			// Play immediately would not work here
					// Drinking a health potion yourself completes the potion tutorial and turns
					// off its drag hint.
					if (itemCfg.hp > 0)
					{
						if (tgtActor.IsHero)
							console.Add (L10N.GetText ("console.hero_drank_health_potion", L10N.GetText (itemCfg.id)), Console.Extra (ConsoleExtra.HP, itemCfg.hp));
						else
							console.Add (L10N.GetText ("console.hero_threw_health_potion_at_monster", L10N.GetText (itemCfg.id), GetMonsterName (tgtActor)), Console.Extra (ConsoleExtra.HP, itemCfg.hp));
						if (tgtActor.IsHero)
						{
							stage.Hero.SetTutorialCompleted (Tutorial.potion);
							itemDragController.DisplayPotionTutorial = false;
						}
					}
					else if ((itemCfg.strength > 0 ? 1 : 0) + (itemCfg.agility > 0 ? 1 : 0) + (itemCfg.brains > 0 ? 1 : 0) == 1)
					{
						// Reached when exactly one of strength, agility or brains is positive,
						// e.g. strength 2 with the others 0. None, or several, falls to the
						// generic message.
						if (itemCfg.strength > 0)
						{
							if (tgtActor.IsHero)
								console.Add (L10N.GetText ("console.hero_drank_strength_potion", L10N.GetText (itemCfg.id)), Console.Extra (ConsoleExtra.Strength, itemCfg.strength, itemCfg.duration));
							else
								console.Add (L10N.GetText ("console.hero_threw_strength_potion_at_monster", L10N.GetText (itemCfg.id), GetMonsterName (tgtActor)), Console.Extra (ConsoleExtra.Strength, itemCfg.strength, itemCfg.duration));
						}
						if (itemCfg.agility > 0)
						{
							if (tgtActor.IsHero)
								console.Add (L10N.GetText ("console.hero_drank_agility_potion", L10N.GetText (itemCfg.id)), Console.Extra (ConsoleExtra.Agility, itemCfg.agility, itemCfg.duration));
							else
								console.Add (L10N.GetText ("console.hero_threw_agility_potion_at_monster", L10N.GetText (itemCfg.id), GetMonsterName (tgtActor)), Console.Extra (ConsoleExtra.Agility, itemCfg.agility, itemCfg.duration));
						}
						if (itemCfg.brains > 0)
						{
							if (tgtActor.IsHero)
								console.Add (L10N.GetText ("console.hero_drank_brains_potion", L10N.GetText (itemCfg.id)), Console.Extra (ConsoleExtra.Brains, itemCfg.brains, itemCfg.duration));
							else
								console.Add (L10N.GetText ("console.hero_threw_brains_potion_at_monster", L10N.GetText (itemCfg.id), GetMonsterName (tgtActor)), Console.Extra (ConsoleExtra.Brains, itemCfg.brains, itemCfg.duration));
						}
					}
					else
					{
						if (tgtActor.IsHero)
							console.Add (L10N.GetText ("console.hero_drank_potion", L10N.GetText (itemCfg.id)));
						else
							console.Add (L10N.GetText ("console.hero_threw_potion_at_monster", L10N.GetText (itemCfg.id), GetMonsterName (tgtActor)));
					}
                    if (tgtActor.IsHero)
                    {
                        TrackFTUE("drink_potion");
                        TrackFTUE(fromStage ? "drink_potion_from_loot_popup" : "drink_potion_from_backpack");
                    }
                }
				Vector3 worldPos = new Vector3 (tgtActor.Position.x + 0.5f, tgtActor.Position.y + 0.5f, 0);
				if (itemCfg.hp > 0)
					GetEffects.Instance.Spawn (worldPos, GetIcon.HP, itemCfg.hp, true, false, 0.0f);
				else if (itemCfg.strength > 0)
					GetEffects.Instance.Spawn (worldPos, GetIcon.Strength, itemCfg.strength, true, false, 0.0f);
				else if (itemCfg.agility > 0)
					GetEffects.Instance.Spawn (worldPos, GetIcon.Agility, itemCfg.agility, true, false, 0.0f);
				else if (itemCfg.brains > 0)
					GetEffects.Instance.Spawn (worldPos, GetIcon.Brains, itemCfg.brains, true, false, 0.0f);
				else if (itemCfg.energy > 0)
					GetEffects.Instance.Spawn (worldPos, GetIcon.Energy, itemCfg.energy, true, false, 0.0f);
			}
		}

		/// <summary>
		/// Closes the inventory popups and explains, in the console, why the hero's potion had no
		/// effect.
		/// </summary>
		public void HandleEvent (StageActorFailedToUseItemOnActorBecauseHealthFullEvent ev)
		{
			if (ev.actor.IsHero && GameConfigHelper.IsPotion (ev.itemCfg))
			{
				dock.CloseInventoryPopups ();
				if (ev.tgtActor.IsHero)
					console.Add (L10N.GetText ("console.hero_drank_health_potion_but_health_full"));
				else
					console.Add (L10N.GetText ("console.hero_threw_health_potion_at_monster_but_health_full", GetMonsterName (ev.tgtActor)));
			}
		}

		/// <summary>
		/// Buff changes on the hero refresh the HUD and its spell display.
		/// </summary>
		public void HandleEvent (BuffCreatedEvent ev)
		{
			if (ev.actor.IsHero)
			{
				topHud.Refresh (stage);
				topHud.RefreshSpells (stage);
			}
		}

		public void HandleEvent (BuffExpiredEvent ev)
		{
			if (ev.actor.IsHero)
			{
				topHud.Refresh (stage);
				topHud.RefreshSpells (stage);
			}
		}

		/// <summary>
		/// Stolen gold updates the HUD; the floating gain needs the hero's animator.
		/// </summary>
		public void HandleEvent (ActorThievedGoldFromAnotherActorEvent ev)
		{
			if (ev.actor.IsHero)
			{
				topHud.SetGold (ev.actor.Gold);
				if (actorObjects.ContainsKey (ev.actor.Id))
					GetEffects.Instance.Spawn (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0), GetIcon.Gold, ev.amount, true, false, 0.0f);
				console.Add (L10N.GetText ("console.hero_thieved_gold_from_monster", GetMonsterName (ev.tgtActor)), Console.Extra (ConsoleExtra.Gold, ev.amount));
				RefreshUI ();
			}
		}

		public void HandleEvent (TrapWentOffEvent ev)
		{
			if (ev.actor.IsHero)
			{
				if (ev.damage > 0)
				{
					GameObject instance = ObjectPool.Instance.RequestObject (trapDamagePrefab);
					instance.SetActive (true);
					instance.transform.parent = effectsRoot;
					// The damage effect is placed where the trap's item animator stands.
					instance.transform.localPosition = itemObjects[ev.trap.Id].transform.localPosition;

					ActorAnimator anim = actorObjects[ev.actor.Id];
					anim.TakeDamage ();
					GetEffects.Instance.Spawn (new Vector3 (ev.actor.Position.x + 0.5f, ev.actor.Position.y + 0.5f, 0), GetIcon.HPNegative, -ev.damage, true, false, 0.0f);
				}
				ItemAnimator itemAnim = itemObjects[ev.trap.Id];
				itemAnim.SetVisibility (stage.CanSee (stage.Hero, ev.trap.Position));
				if (!ev.didAvoid)
				{
					console.Add (L10N.GetText ("console.hero_set_off_trap", L10N.GetText (ev.trap.ItemId)), Console.Extra (ConsoleExtra.DamageToHero, ev.damage));
					MasterAudio.PlaySoundAndForget ("Beartrap", 1.0f, 1.0f, 0.0f, "BeartrapHit");	// Play immediately would not work here
				}
				else
				{
					console.Add (L10N.GetText ("console.hero_avoided_trap", L10N.GetText (ev.trap.ItemId)));
					MasterAudio.PlaySoundAndForget ("Beartrap", 1.0f, 1.0f, 0.0f, "BeartrapDodge");	// Play immediately would not work here
				}
				
				// The trap tutorial opens only while the hero is alive.
				bool displayTutorial = stage.Hero.HP > 0 && !stage.Hero.HasCompletedTutorial (Tutorial.trap);
				if (displayTutorial)
				{
					inputController.Reset ();
					dialogs.ClearTopModelessQueue ();
					dialogs.trapTutorialDialog.Open (delegate () {
						if (this.stage != null)
							stage.Hero.SetTutorialCompleted (Tutorial.trap);
					});
				}
			}
		}

		public void HandleEvent (ActorSpellCooldownDroppedToZeroEvent ev)
		{
			if (ev.actor.IsHero)
			{
				MasterAudio.PlaySoundAndForget ("SpellReady");		// Play immediately would not work here
			}
		}

		/// <summary>
		/// Uses the largest Repulsiveness among the actor's buffs. A value above 0 shows the spell
		/// indicator and sets the smell range around the actor.
		/// </summary>
		void RefreshSpellOfSmell (ActorAnimator anim, Actor actor)
		{
			int repulse = 0;
			foreach (Buff buff in actor.Buffs)
				repulse = Math.Max (repulse, buff.Repulsiveness);
			anim.SetSpellActiveIndicator (repulse > 0);
			anim.SetSmellRange (stage, actor.Position, repulse);
		}

		/// <summary>
		/// Refreshes buff indicators for any actor. For the hero it also updates completion and the
		/// HUD, requests a batched save, edge-checks both tutorials, and refreshes warnings and the
		/// action state.
		/// </summary>
		public void HandleEvent (ActorTurnInitedEvent ev)
		{
			if (actorObjects.ContainsKey (ev.actor.Id))
			{
				ActorAnimator anim = actorObjects[ev.actor.Id];
				RefreshSpellOfSmell (anim, ev.actor);
				anim.SetFreezeEffectIndicator (ev.actor.AnyBuff ((Buff buff) => { return buff.Freeze; }));
				anim.SetInvisibility (ev.actor.AnyBuff ((Buff buff) => { return buff.Invisibility; }));
				anim.SetRage (ev.actor.AnyBuff ((Buff buff) => { return buff.RevivalRage; }));
				anim.SetPoisoned (ev.actor.AnyBuff ((Buff buff) => { return buff.Poison; }));
				anim.SetHungry (ev.actor.IsHero && !(ev.actor.Energy > 0));
			}
			if (ev.actor.IsHero)
			{
				int percentage = stage.CalcCompletionPercentage ();
				topHud.SetCompletionPct (percentage);
				topHud.Refresh (stage);
				// Uses the batched save, so a fast series of turns leads to one write instead of
				// one per turn.
				SaveDungeonStateDelayed ();
				bool prev = meleeAttackTutorialFlag;
				meleeAttackTutorialFlag = ShouldDisplayMeleeAttackTutorial (stage);
				if (!prev && meleeAttackTutorialFlag)
				{
					if (!stage.Hero.HasCompletedTutorial (Tutorial.melee_attack))
					{
                        TrackFTUE("monster_seen");
						dialogs.ClearTopModelessQueue ();
						dialogs.EnqueueTopModeless ("melee1", delegate()
						{
							dialogs.OpenModelessMessage (L10N.GetText("tutorial.melee.title1"), L10N.GetText("tutorial.melee.body1"));
							return dialogs.modelessMessage.gameObject;
						});
					}
				}
				prev = rangedAttackTutorialFlag;
				rangedAttackTutorialFlag = ShouldDisplayRangedAttackTutorial (stage);
				if (!prev && rangedAttackTutorialFlag)
				{
					// Selects the first ranged tutorial not yet completed: 1, then 2, or 0 when
					// both are done.
					int displayTutorial = 0;
					if (!stage.Hero.HasCompletedTutorial (Tutorial.ranged1))
						displayTutorial = 1;
					else if (!stage.Hero.HasCompletedTutorial (Tutorial.ranged2))
						displayTutorial = 2;
					if (displayTutorial > 0)
					{
						dialogs.ClearTopModelessQueue ();
						dialogs.EnqueueTopModeless ("ranged" + displayTutorial, delegate ()
						{
							// The condition is checked again when the dialog's turn comes, and the
							// dialog is skipped if shooting is no longer possible.
							if (this.stage == null || this.stage.Hero.HP <= 0 || !ShouldDisplayRangedAttackTutorial (stage))
								return null;
							dialogs.rangedAttackTutorial.gameObject.SetActive (true);
							dialogs.rangedAttackTutorial.transform.Find ("Box/Texts/Caption1").gameObject.SetActive (displayTutorial == 1);
							dialogs.rangedAttackTutorial.transform.Find ("Box/Texts/Caption2").gameObject.SetActive (displayTutorial == 2);
							displayedRangedAttackTutorial = displayTutorial;
							return dialogs.rangedAttackTutorial.gameObject;
						});
					}
				}
				else if (!rangedAttackTutorialFlag)
				{
					// When the hero can no longer shoot, the ranged tutorial is hidden.
					dialogs.rangedAttackTutorial.gameObject.SetActive (false);
				}
				ActorAnimator anim = actorObjects[stage.Hero.Id];
				bool displayLowHealthWarning = ev.actor.HP > 0 && !(ev.actor.HP > stage.GameConfig.Ivariables.display_low_hp_warning_at);
				anim.SetLowHealthIndicator (displayLowHealthWarning);
				bool displayLowEnergyWarning = ev.actor.HP > 0 && !(ev.actor.Energy > stage.GameConfig.Ivariables.display_low_energy_warning_at);
				anim.SetLowEnergyIndicator (displayLowEnergyWarning);
				if (displayLowHealthWarning)
				{
                    TrackFTUE("low_hp_warning");
                }
                SetHeroActionStateIndicator (anim);
			}
		}

		/// <summary>
		/// Starting camp hides the tutorial overlays and popups, shows the camping UI and lowers
		/// the music.
		/// </summary>
		public void HandleEvent (ActorStartedCampingEvent ev)
		{
			if (ev.actor.IsHero)
			{
				log.Info ("Started camping!");
				UpdateHeroCampingStatus ();
				RefreshUI ();
				dock.CloseInventoryPopups ();
				dialogs.swipeTutorial.SetActive (false);
				dialogs.holdTutorial.SetActive (false);
				PlaylistController.InstanceByName("PlaylistController1").FadeToVolume(0.4f, 1.0f);
				MasterAudio.PlaySoundAndForget ("HeroCamp", 1.0f, 1.0f, 1.0f, "Sleep");		// Play immediately would not work here
                Tracking.Instance.Track("camping_start", "hero_level", stage.Hero.Level.ToString());
            }
		}

		/// <summary>
		/// Stopping camp restores the normal UI and music. Speed-ups and normal wake-ups are
		/// tracked separately.
		/// </summary>
		public void HandleEvent (ActorStoppedCampingEvent ev)
		{
			if (ev.actor.IsHero)
			{
				log.Info ("Stopped camping.");
				UpdateHeroCampingStatus ();
				RefreshUI ();
				MasterAudio.PlaySoundAndForget ("HeroCamp", 1.0f, 1.0f, 0.0f, "Wakeup");	// Play immediately would not work here
				PlaylistController.InstanceByName("PlaylistController1").FadeToVolume(1.0f, 3.0f);
				actorObjects[ev.actor.Id].SetLowEnergyIndicator (ev.actor.HP > 0 && !(ev.actor.Energy > stage.GameConfig.Ivariables.display_low_energy_warning_at));

                if (ev.didSpeedUp)
                    Tracking.Instance.Track("camping_speed_up", "hero_level", stage.Hero.Level.ToString(), "price_gems", ev.speedUpGemPrice.ToString());
                else
                    Tracking.Instance.Track("camping_end", "hero_level", stage.Hero.Level.ToString(), "energy_full", (stage.Hero.Energy>=stage.Hero.MaxEnergy).ToString());
            }
		}

		/// <summary>
		/// Switches between camping and normal UI from the hero's state. Camping needs a living
		/// hero with CampingStartedAt above 0.
		/// </summary>
		void UpdateHeroCampingStatus ()
		{
			if (this.stage == null)
				return;

			bool isStillCamping = this.stage.Hero.HP > 0 && this.stage.Hero.CampingStartedAt > 0;
			ActorAnimator anim = actorObjects[stage.Hero.Id];
			anim.SetVisibility (!isStillCamping);
			tentObject.gameObject.SetActive (isStillCamping);
			tentObject.transform.localPosition = new Vector3 (stage.Hero.Position.x + 0.5f, stage.Hero.Position.y, 0);
			// The tent's order is (Map.Height - y) * 10 + 4. For example, on a 30-high map at row
			// 5 that is 254.
			tentObject.sortingOrder = (stage.Map.Height - stage.Hero.Position.y) * 10 + 4;
			// The loot cursor shows whenever equippable items lie under the hero, camping or not.
			Item[] pickableItems = stage.GetItemsAtShape (stage.Hero.Position, stage.Hero.Shape, (Item it) => { return GameConfigHelper.IsItemEquippable (it.Config); }).ToArray ();
			anim.SetLootCursor (pickableItems.Length > 0);
			if (!isStillCamping)
			{
				if (pickableItems.Length > 0)
					dialogs.OpenItemsFoundIndicator (anim.transform, Vector3.zero, this.stage.Hero, pickableItems, stage.GameConfig.Ivariables.loot_preview_popup_close_delay, null);
				dialogs.CloseCampingIndicator ();
				dock.SetVisible (true);
				this.gameViewConsole.gameObject.SetActive (true);
				topHud.SetVisible (true);
				topHudWhenCamping.Hide();
			}
			else
			{
				dialogs.CloseItemsFoundIndicator ();
				dialogs.OpenCampingIndicator (anim.transform, Vector3.zero, stage, stage.Hero.Gems);
				dock.SetVisible (false);
				this.gameViewConsole.gameObject.SetActive (false);
				topHud.SetVisible (false);
				topHudWhenCamping.Show(dungeon.PlayerData.lives, stage.Hero.Gold, stage.Hero.Gems);
				itemDragController.Reset ();
				throwTrajectory.Reset ();
			}
		}

		/// <summary>
		/// Refreshes the UI after energy returns and saves the dungeon state at once instead of in
		/// a batch.
		/// </summary>
		public void HandleEvent (ActorEnergyReplenishedEvent ev)
		{
			if (ev.actor.IsHero)
			{
				log.Info ("Energy replenished: {0} -> {1}", ev.prevEnergy, ev.actor.Energy);
				RefreshUI ();
				// Immediately save state as replenishing energy is time consuming when calculating CTL simulation results.
				SaveDungeonState ();
			}
		}

		/// <summary>
		/// Batch state read by Update: the time of the last request and the number of requests
		/// since the last save.
		/// </summary>
		float lastDelayedDungeonStateSaveTime;
		int 		delayedDungeonStateSaveCallsCount;

		/// <summary>
		/// Only records the request; Update performs the save later.
		/// </summary>
		void SaveDungeonStateDelayed ()
		{
			delayedDungeonStateSaveCallsCount++;
			lastDelayedDungeonStateSaveTime = Time.time;
		}

		MemoryStream	dungeonStateStream;
		FastZlib.ZStream zStream;

		/// <summary>
		/// Serializes the dungeon, deflate-compresses it in one call, and stores it as Base64 in
		/// PlayerPrefs under Main.SaveGameKey.
		/// </summary>
		void SaveDungeonState ()
		{
			log.Debug ("SaveDungeonState()");
			// The batch counters reset even when saving is disabled, so Update stops requesting
			// saves.
			delayedDungeonStateSaveCallsCount = 0;
			lastDelayedDungeonStateSaveTime = Time.time;
			if (!Main.Instance.enableDungeonStateSaving)
				return;
			// The stream over the input buffer and the ZStream are created once and reused.
			if (dungeonStateStream == null)
			{
				dungeonStateStream = new MemoryStream(dungeonStateBufIn);
				zStream = new FastZlib.ZStream ();
			}
			// Restarts the deflater at compression level 1 for every save.
			zStream.deflateInit (1);
			dungeonStateStream.SetLength (0);
			SerializableDungeon.Serialize (dungeonStateStream, dungeon);
			// The stream's position after serializing is the number of input bytes to compress.
			int length = (int)dungeonStateStream.Position;
			zStream.next_in = dungeonStateBufIn;
			zStream.next_in_index = 0;
			zStream.avail_in = length;
			zStream.next_out = dungeonStateBufOut;
			zStream.next_out_index = 0;
			zStream.avail_out = dungeonStateBufOut.Length;
			int res = zStream.deflate (FastZlib.JZlib.Z_FINISH);
			// Z_STREAM_END from a single Z_FINISH call means the whole compressed result fit into
			// the output buffer. next_out_index is then its byte count.
			if (res == FastZlib.JZlib.Z_STREAM_END)
			{
				string val = System.Convert.ToBase64String (dungeonStateBufOut, 0, zStream.next_out_index);
				PlayerPrefs.SetString (Main.SaveGameKey, val);
			}
			else
			{
				log.Warning ("Error while compressing dungeon state: " + res);
				// Any other result deletes the saved key.
				PlayerPrefs.DeleteKey (Main.SaveGameKey);
			}
		}

		/// <summary>
		/// Ghosts are named with the ghost.name text and their player's gc_name or, when that is
		/// null, name. Other actors use their localized race id.
		/// </summary>
		static string GetMonsterName (Actor actor)
		{
			if (actor is Ghost)
			{
				IPublicPlayerInfo pi = ((Ghost)actor).GhostPlayerInfo();
				return L10N.GetText ("ghost.name", new object[] { pi.gc_name ?? pi.name });
			}
			else
				return L10N.GetText (actor.RaceId);
		}
		#endregion
		#endregion
	}
}
