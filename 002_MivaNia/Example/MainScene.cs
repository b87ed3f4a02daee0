// The scene that Unity would load for the client, made on the Unity stand-in without a scene file:
// Main and the singletons it and its screens find, each with blank placeholders for what the scene
// would hold, plus the named children, extra components, animator controllers and prefabs the
// meta-game and dungeon screens look up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MivaNia.Dungeon;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Network;
using MivaNia.Util;

namespace MivaNia.Example
{
	/// <summary>
	/// Builds the whole client scene in code. Each object comes from UnityHost.LoadScene with a
	/// depth, to which its placeholders are filled, and an optional arrange action. The helpers at
	/// the bottom add the children and components the screens look up by name. Load is the only
	/// public entry; the Arrange methods, Wire and the path helpers run inside it, in the order
	/// Load calls them.
	/// </summary>
	public static class MainScene
	{
		/// <summary>
		/// Loads the scene; with a server address the client talks to it (EnvType.Custom), else to its
		/// default, EnvType.Local. Main's Awake runs last, as it needs the others.
		/// </summary>
		public static Main Load(string serverAddress = null, Action<DebugSettings> debugSettings = null)
		{
			// DebugSettings comes first, and the caller's action edits it right away, before
			// GameAPI or any other object below is loaded.
			DebugSettings debug = UnityHost.LoadScene<DebugSettings>();
			if (debugSettings != null) debugSettings(debug);
			GameAPI api = UnityHost.LoadScene<GameAPI>();
			// Env and customServerAddress change only when an address is given; with null, GameAPI
			// keeps the Env it was loaded with.
			if (serverAddress != null) {
				api.Env = EnvType.Custom;
				api.customServerAddress = serverAddress;
			}
			// Depth 1 keeps the event system's placeholders shallow; the added InputModule is the
			// empty BaseInputModule subclass declared at the bottom of this class.
			UnityHost.LoadScene<EventSystem>(1, e => e.gameObject.AddComponent<InputModule>());
			// LoadScene is generic, so each listed type goes through reflection: MakeGenericMethod
			// builds LoadScene<t>, which is invoked statically with depth 8 and no arrange action.
			// GetMethod by name throws AmbiguousMatchException if UnityHost has more than one
			// public method called LoadScene.
			foreach (Type t in new[] { typeof(ConnectingDialog), typeof(TitleScreen), typeof(StoryAnimationController), typeof(Achievements),
				typeof(L10N), typeof(LocalNotifications), typeof(PushNotification), typeof(VersionUpgradeDialog), typeof(ObjectPool),
				typeof(SoulCircleInfo), typeof(ClientSettings), typeof(UnarmedDialog), typeof(FacebookDialog), typeof(MaintenanceModeDialog), typeof(ClientErrorReporter) })
				typeof(UnityHost).GetMethod("LoadScene").MakeGenericMethod(t).Invoke(null, new object[] { 8, null });
			// One 1x1 texture serves as every tile, mask and door sheet, and the three trait icons
			// fill the mist and lock-pick sprite arrays, so none of these arrays is empty.
			UnityHost.LoadScene<Icons>(8, icons => {
				var sheet = new Texture2D(1, 1);
				icons.areaGfx.sets = new[] { new AreaGraphicsSet { mist = icons.strengthIcon, mistDither0 = icons.agilityIcon, mistDither1 = icons.brainsIcon, tileSheet = sheet, tileMask = sheet } };
				icons.doorSheets = icons.doorMaskSheets = icons.doorShadowSheets = new[] { sheet };
				icons.lockPickMeterSprites = new[] { icons.strengthIcon, icons.agilityIcon, icons.brainsIcon };
			});
			// ArrangeGetEffects fills in the effect table and the label prefab.
			UnityHost.LoadScene<GetEffects>(1, ArrangeGetEffects);
			// Child makes the group and its Buttons object where they are not there yet; for an
			// unlock object named X the path is XGroup/Buttons, and SetParent moves the existing
			// button under it.
			UnityHost.LoadScene<SoulCirclePopup>(arrange: p => {
				// The unlock buttons sit two levels down in their group.
				foreach (RectTransform unlock in new[] { p.unlockLeft, p.unlockRight }) {
					Transform group = Child<RectTransform>(p.transform, unlock.name + "Group/Buttons");
					unlock.SetParent(group);
				}
			});
			// The decrunch controller starts in Idle and plays MetaGame_loading_in for half a
			// second; MetaGame_loading_out, also half a second, leads back to Idle. Add reuses an
			// Animator already on the object instead of adding a second one.
			UnityHost.LoadScene<LoadingScreen>(arrange: l => {
				Add<Animator>(l.decrunch).runtimeAnimatorController = new RuntimeAnimatorController("Idle").State("MetaGame_loading_in", 0.5f).State("MetaGame_loading_out", 0.5f, "Idle");
				Add<Animator>(l.shuffle);
			});
			// EnemySlots gives the dialog's octagram its seven enemy children, which Load later
			// fits with flash animators through SoulCircleDialog.Instance.
			UnityHost.LoadScene<SoulCircleDialog>(arrange: d => { Add<Canvas>(d.gameObject); Child<Button>(d.transform, "Tutorial/BgButton"); EnemySlots(d.octagramTemplate); });
			// The recap screen's dismiss list holds just one button, and each entry template row
			// gets a Portrait and a Text child.
			UnityHost.LoadScene<RecapScreen>(arrange: r => {
				r.dismiss = new[] { Child<Button>(r.transform, "Dismiss") };
				Add<LayoutElement>(r.entryTemplate);
				Add<LayoutElement>(r.scrollView);
				Child<SocialPortrait>(r.entryTemplate.transform, "Portrait");
				Child<Text>(r.entryTemplate.transform, "Text");
			});
			// The highscore template's Score text sits under its Portrait, not beside it.
			UnityHost.LoadScene<WorldMapPopup>(arrange: p => {
				Child<Text>(p.enter.transform, "Text");
				Child<Text>(p.locked.transform, "Text");
				Child<Text>(p.highscoresTemplate.transform, "Position");
				Child<Text>(Child<SocialPortrait>(p.highscoresTemplate.transform, "Portrait").transform, "Score");
			});
			// Main is loaded last. In its arrange action the stage view is detached and named
			// before ArrangeStageView wires and fills it.
			Main main = UnityHost.LoadScene<Main>(arrange: m => {
				m.enableDungeonStateSaving = true;
				ArrangeMetaGame(m.metagameUI);
				Root(m.dungeonView.stageView, "StageView");
				ArrangeStageView(m.dungeonView.stageView);
			});
			// The stage view and the screens in canvases of their own are roots of the scene, loaded with it.
			StageView view = main.dungeonView.stageView;
			// Turning each screen off and on again runs its OnDisable and OnEnable handlers once
			// more, now that the whole scene, Main included, has been laid out.
			foreach (Component screen in new Component[] { view, view.stageCompleteScreen, view.dungeonCompleteScreen, view.deathScreen }) {
				screen.gameObject.SetActive(false);
				screen.gameObject.SetActive(true);
			}
			// A soul-circle slot's flash is an animator on the slot, whose clip ends the slot's soul step.
			foreach (SoulCircleOctagram octagram in new[] { main.metagameUI.soulCircle.octagramTemplate, SoulCircleDialog.Instance.octagramTemplate })
				foreach (SoulCircleEnemy enemy in octagram.GetComponentsInChildren<SoulCircleEnemy>(true)) {
					// The children found here, inactive ones included, include the seven that
					// EnemySlots made for each template. Each flash controller has one half-second
					// Flash state with no next state and an EndCallback event at 0.5 seconds, its
					// end.
					enemy.flash = Add<Animator>(enemy.gameObject);
					enemy.flash.runtimeAnimatorController = new RuntimeAnimatorController("Flash").State("Flash", 0.5f, null, (0.5f, "EndCallback"));
				}
			return main;
		}

		/// <summary>
		/// What the meta-game screens find under their own objects in the scene.
		/// </summary>
		static void ArrangeMetaGame(MetaGameUI ui)
		{
			// The garage gets its canvas, scroll rect and animators first; later steps add its
			// slots, clones and overlays.
			HeroGarageUI g = ui.garage;
			Add<Canvas>(g.gameObject);
			Add<ScrollRect>(g.gameObject);
			Add<Animator>(g.gameObject);
			Add<Animator>(g.herostatsSection.gameObject);
			Add<Button>(g.skillInfo);
			Add<CanvasGroup>(ui.garageOpenDialog.gameObject);
			// The rewards controller plays one two-second state whose events fire in order:
			// GoldBagCallback at 0.5 s, XPBagCallback at 1 s and EndCallback at 2 s.
			Add<Animator>(ui.dungeonRewardsDialog.gameObject).runtimeAnimatorController = new RuntimeAnimatorController("DungeonRewards")
				.State("DungeonRewards", 2f, null, (0.5f, "GoldBagCallback"), (1f, "XPBagCallback"), (2f, "EndCallback"));
			Add<Animator>(ui.chestDialog.gameObject).runtimeAnimatorController = new RuntimeAnimatorController("TreasureChest").State("TreasureChestOpen", 1f);
			// Each path makes its missing parents on the way, so both bag amounts share one Box1
			// object.
			foreach (string path in new[] { "Box1/XPBag/Amount", "Box1/GoldBag/Amount", "Box2/Text" })
				Child<Text>(ui.dungeonRewardsDialog.transform, path);
			// The new-items screen gets a one-button dismiss list, and its row template gets a
			// Text and an ItemIcon child.
			ui.newItems.dismissButtons = new[] { Child<Button>(ui.newItems.transform, "Dismiss") };
			Add<LayoutElement>(ui.newItems.itemRow);
			Child<Text>(ui.newItems.itemRow.transform, "Text");
			Child<ItemIcon>(ui.newItems.itemRow.transform, "Image");
			Child<Text>(g.upgradeTraitButton.transform, "Text");
			Child<Text>(g.sellItemUI.sellButton.transform, "Text");
			// The three body slots are arranged before they are cloned below.
			foreach (GarageSlotBehaviour slot in new[] { g.body, g.leftArm, g.rightArm })
				ArrangeSlot(slot);
			// Instantiate copies the whole object, so each magic button and the slot prefab
			// already carry the Image target and Icon child that ArrangeSlot gave the body. The
			// two magic buttons join the body's parent; the prefab clone keeps no parent.
			g.magicButtons = new[] { Clone(g.body, g.body.transform.parent), Clone(g.body, g.body.transform.parent) };
			g.slotPrefab = Clone(g.body, null).transform;
			ArrangeSoulIcon(g.soulIcon);
			// One notice object per SlotsFullOverlay.Mode name, each named after its mode, in the
			// order Enum.GetNames returns them.
			g.slotsFullOverlay.modeNotices = Enum.GetNames(typeof(SlotsFullOverlay.Mode)).Select(mode => Child<RectTransform>(g.slotsFullOverlay.transform, mode).gameObject).ToArray();
			// Paths split only on '/', so 'Fill Area' stays one name with a space. FromValue sits
			// under the Arrow child of the ToValue text.
			foreach (GameObject trait in new[] { g.traitUpgradeOverlay.strength, g.traitUpgradeOverlay.agility, g.traitUpgradeOverlay.brains }) {
				Child<Text>(Child<Text>(trait.transform, "ToValue").transform, "Arrow/FromValue");
				Child<Slider>(trait.transform, "Slider");
				Child<Image>(Child<Slider>(trait.transform, "SliderW").transform, "Fill Area/Fill");
			}

			// The horizontal scroll rect is pointed at the wheel's own content object. The hero
			// slot prefab is a new object with an animator, an icon, a gradient and an energy bar.
			HeroScroll scroll = g.scrollWheel;
			scroll.GetComponent<HorizontalScrollRect>().content = scroll.scrollContent;
			GameObject heroSlot = new GameObject("HeroSlot");
			Add<Animator>(heroSlot);
			Child<HeroIcon>(heroSlot.transform, "ImageContainer/Icon");
			Child<Image>(heroSlot.transform, "ImageContainer/Gradient");
			// The arrange action runs inside LoadScene, before Child names and parents the bar,
			// and points the bar's slider, symbol and number fields at children of the bar itself.
			Child<HeroEnergyBar>(heroSlot.transform, "EnergyBar", bar => {
				bar.slider = Child<Slider>(bar.transform, "Slider");
				bar.symbol = Child<Image>(bar.transform, "Symbol");
				bar.number = Child<Text>(bar.transform, "Number");
			});
			scroll.slotPrefab = heroSlot;

			StatusBar bar = ui.statusBar;
			Child<Text>(bar.transform, "Gold/Amount");
			Child<Text>(bar.transform, "Gems/Amount");
			// Five life images, Life0 to Life4.
			for (int i = 0; i < 5; i++)
				Child<Image>(bar.transform, "Lives/Life" + i);

			Shop shop = ui.shop;
			Add<Button>(shop.shopPurchaseUI.gameObject);
			// (ShopTab)i names each tab after the enum member whose value is i, or after the bare
			// number when no member has it, for i from 0 to 4.
			for (int i = 0; i < 5; i++)
				Child<ShopTabButton>(shop.transform, "Panel/Tabs/" + (ShopTab)i);
			Child<HeroIcon>(shop.transform, "Panel/Tabs/Hero");
			Child<Button>(shop.transform, "BackButton");
			foreach (string text in new[] { "Title", "banner1/Text", "banner2/Text" })
				Child<Text>(shop.transform, "Panel/Shopkeeper/" + text);
			Child<Image>(shop.transform, "Panel/T/border");
			// ShopShelve is loaded as a scene object and only its GameObject is kept as the shelf
			// prefab; each of its four items gets a Button on its icon.
			shop.ShelvePrefab = UnityHost.LoadScene<ShopShelve>(arrange: shelf => {
				Add<Image>(shelf.gameObject);
				Add<LayoutElement>(shelf.gameObject);
				Add<LayoutElement>(Child<Image>(shelf.transform, "ShelfUp").gameObject);
				Add<LayoutElement>(Child<Image>(shelf.transform, "ShelfDown").gameObject);
				for (int i = 0; i < 4; i++)
					Child<MetaGame.ShopItem>(shelf.transform, "Items/Item" + i, item => Add<Button>(item.icon.gameObject));
			}).gameObject;

			// The soul circle's template gets seven enemy slots like the dialog's octagram, and
			// the circle gets one page icon and one page button.
			SoulCircleUI circles = ui.soulCircle;
			Add<LayoutElement>(circles.octagramTemplate.gameObject);
			Add<Canvas>(circles.octagramTemplate.gameObject);
			EnemySlots(circles.octagramTemplate);
			circles.pageNaviIcons = new[] { Child<Image>(circles.transform, "Page1") };
			circles.pageNaviButtons = new[] { Child<Button>(circles.transform, "Page1Button") };

			WorldMapUI map = ui.worldMap;
			// Child makes Content and then Bg; the scroll rect's content is Bg's parent, which is
			// the Content object itself.
			Add<ScrollRect>(map.gameObject).content = Child<RectTransform>(map.transform, "Content/Bg").parent as RectTransform;
			// Six sprites named dungeon0 to dungeon5 are shared by the normal, gate and boss sets
			// of the single icon set.
			Sprite[] sprites = Enumerable.Range(0, 6).Select(i => new Sprite { name = "dungeon" + i }).ToArray();
			map.IconSets = new[] { new DungeonIconSet { normal = sprites, gate = sprites, boss = sprites } };
			// One DungeonIconSocial object is loaded and used as the social prefab of both dungeon
			// icons, Dungeon-1-1 and Dungeon-1-2.
			GameObject social = UnityHost.LoadScene<DungeonIconSocial>().gameObject;
			for (int d = 1; d <= 2; d++)
				Child<DungeonIcon>(map.transform, "Content/Dungeon-1-" + d, icon => icon.socialIconsPrefab = social);
			ArrangeSoulIcon(Child<SoulIcon>(map.transform, "Content/Area-1-SoulIcon"));
			Child<Text>(map.transform, "Content/Area-1-Crowns/Amount");
			Child<Text>(map.transform, "Content/Counter-1-0/Bg/Amount");
			Child<Text>(map.goldDropAmount.transform, "Amount");
			Child<SocialPortrait>(map.goldDropAmount.transform, "Portrait");
		}

		static void ArrangeSlot(GarageSlotBehaviour slot)
		{
			// The slot must already have a Button from its placeholders; its target graphic
			// becomes the Image that Add returns, whether existing or new.
			slot.GetComponent<Button>().targetGraphic = Add<Image>(slot.gameObject);
			Child<ItemIcon>(slot.transform, "Icon");
		}

		static void EnemySlots(SoulCircleOctagram octagram)
		{
			// Seven children, Enemy0 to Enemy6, each a SoulCircleEnemy, in slot order.
			octagram.enemySlots = Enumerable.Range(0, 7).Select(i => Child<SoulCircleEnemy>(octagram.transform, "Enemy" + i)).ToArray();
		}

		static void ArrangeSoulIcon(SoulIcon icon)
		{
			Add<Button>(icon.gameObject);
			// Eight slot entries, each with its own Slot, SlotOpen and SlotFull image, numbered 0
			// to 7.
			icon.slots = Enumerable.Range(0, 8).Select(i => new SoulIconSlot {
				slot = Child<Image>(icon.transform, "Slot" + i),
				slotOpen = Child<Image>(icon.transform, "SlotOpen" + i),
				slotFull = Child<Image>(icon.transform, "SlotFull" + i)
			}).ToArray();
		}

		static GarageSlotBehaviour Clone(GarageSlotBehaviour slot, Transform parent)
		{
			GarageSlotBehaviour copy = UnityEngine.Object.Instantiate(slot);
			// Without a parent the copy stays where Instantiate put it.
			if (parent != null) copy.transform.SetParent(parent);
			return copy;
		}

		/// <summary>
		/// What the scene file holds beyond the placeholders: the components beside the screens'
		/// own (canvas groups, animators and their controllers), the named children they look up,
		/// the console's views and rows, the slots of the dock's popups, the prefabs, the menu's
		/// exit dialog inactive until opened, and the end and death screens in canvases of their
		/// own (the stage view goes inactive while they show).
		/// </summary>
		static void ArrangeStageView(StageView view)
		{
			// Wire runs before anything else here. The steps below reach objects through
			// view.dock, view.dialogs and other references, so they arrange the single object each
			// reference now shares rather than a copy that Wire destroys.
			Wire(view);
			// Sprite is made through its non-public constructor; this one sprite is reused by the
			// door renderers and the ammo icons.
			var sprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
			var material = view.tileMaterial;

			var stageComplete = view.stageCompleteScreen;
			Root(stageComplete, "StageCompleteScreen");
			// Rows Row0 to Row2 under Canvas/View each get a UiHider.
			for (int i = 0; i < 3; i++)
				Child(stageComplete, "Canvas/View/Row" + i).AddComponent<UiHider>();
			Child(stageComplete, "Canvas/Overlays");
			// The scene's rows rise into view within a second.
			stageComplete.heroDropSpeed = 10;
			Root(view.dungeonCompleteScreen, "DungeonCompleteScreen");
			// The view's controller starts in Idle, has a one-second Open state and a transition
			// from Idle to Open named Open.
			Child(view.dungeonCompleteScreen, "Canvas/View").AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Idle").State("Open", 1f).Transition("Idle", "Open", "Open", true);
			// The monster dropper's body prefab gets a sprite renderer, a 2D rigidbody and a box
			// collider.
			var body = view.dungeonCompleteScreen.GetComponent<MonsterDropper>().monsterDropperBodyPrefab;
			body.AddComponent<SpriteRenderer>();
			body.AddComponent<Rigidbody2D>();
			body.AddComponent<BoxCollider2D>();
			Root(view.deathScreen, "DeathScreen");
			DeathScreenAnimator death = view.deathScreen.animator;
			death.anim = Add<Animator>(death.gameObject);
			// Revive lasts 1.5 seconds; LightningStrikeOver and SplitStone both fire at 0.6 s, and
			// ReviveAnimEnded fires at the end.
			death.anim.runtimeAnimatorController = new RuntimeAnimatorController("Idle")
				.State("Revive", 1.5f, null, (0.3f, "LightningStrike"), (0.6f, "LightningStrikeOver"), (0.6f, "SplitStone"), (1.5f, "ReviveAnimEnded"));
			view.actorsRoot.name = "Actors";
			// Four walls under CorpseColliders, each with a box collider.
			foreach (string wall in new[] { "Floor", "Ceiling", "Left", "Right" })
				Child(view, "CorpseColliders/" + wall).AddComponent<BoxCollider2D>();

			var dock = view.dock;
			Add<Animator>(dock.gameObject);
			Add<CanvasGroup>(dock.gameObject);
			foreach (ItemIcon icon in new[] { dock.weapon1, dock.weapon2, dock.clothing })
				icon.gameObject.AddComponent<Animator>();
			dock.spellsToggle.offButton.gameObject.AddComponent<SetImageFillPercentage>();
			// Counts and classes per popup: four inventory slots for plain items, two spell slots
			// for magic and three weapon slots. The line after them turns the middle weapon slot,
			// index 1, into the clothing slot, so only slots 0 and 2 take weapons.
			Slots(dock.inventory, 4, ItemClass.item);
			Slots(dock.spells, 2, ItemClass.magic);
			Slots(dock.weapons, 3, ItemClass.weapon);
			dock.weapons.items[1].acceptedItemClass = ItemClass.clothing;
			// The drag controller and the dock share one dragged-item object, which is given an
			// ItemIcon.
			view.itemDragController.draggedItem = dock.draggedItem;
			dock.draggedItem.gameObject.AddComponent<ItemIcon>();
			dock.inventory.dragSource = ItemDragSource.Inventory;
			dock.spells.dragSource = ItemDragSource.Spells;
			dock.weapons.dragSource = ItemDragSource.Weapons;
			foreach (InventoryPopup popup in new[] { dock.inventory, dock.spells }) {
				popup.gameObject.AddComponent<VerticalLayoutGroup>();
				popup.getMoreSpace.gameObject.AddComponent<LayoutElement>();
			}
			// Each popup, the item info, the notification and the game view console get a
			// CanvasGroup.
			foreach (Component c in new Component[] { dock.inventory, dock.spells, dock.weapons, dock.itemInfo, dock.notification, view.gameViewConsole })
				c.gameObject.AddComponent<CanvasGroup>();
			var info = dock.itemInfo;
			// Twelve stat rows, each with a Text at Icon/Value.
			foreach (GameObject stat in new[] { info.statHealth, info.statStrength, info.statAgility, info.statBrains, info.statEnergy, info.statEffect,
					info.statCooldown, info.statRange, info.statArmor, info.statAmmo1, info.statAmmo2, info.statAmmo3 })
				Child(stat.transform, "Icon/Value").AddComponent<Text>();
			Add<Animator>(view.topHud.gameObject);
			Add<CanvasGroup>(view.topHud.gameObject);
			// These two prefabs are built by Child at depth 2 and 1 rather than by Prefab, so they
			// stay under their hosts in the scene tree and are not set inactive.
			view.topHud.buffItemPrefab = Child<TopHUDBuffItem>(view.topHud, "buffItem", depth: 2).gameObject;
			view.gameViewConsole.itemPrefab = Child<ConsoleItem>(view.gameViewConsole, "item", depth: 1).gameObject;
			view.gameViewConsole.itemPrefab.AddComponent<CanvasGroup>();
			// The game view console is the console's only view.
			view.console.consoleViews = new[] { view.gameViewConsole };
			// The console row prefab gets two extra rows, Extra0 and Extra1, each with an
			// Icon/Image and a Text.
			view.gameViewConsole.itemPrefab.GetComponent<ConsoleItem>().extraItems = Enumerable.Range(0, 2).Select(i => {
				GameObject extra = Child(view.gameViewConsole.itemPrefab.transform, "Extra" + i);
				Child<Image>(extra.transform, "Icon/Image");
				Child<Text>(extra.transform, "Text");
				return extra;
			}).ToArray();
			view.dialogs.itemsFoundIndicator.gameObject.AddComponent<Animator>();
			// MonsterKilled lasts two seconds, waiting for a tap at 1 s and ending at 2 s.
			view.dialogs.monsterKilledTutorialDialog.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("MonsterKilled")
				.State("MonsterKilled", 2f, null, (1f, "WaitForTapCallback"), (2f, "EndCallback"));
			var found = view.dialogs.itemsFound;
			// Child reuses objects by name, so this first call makes Box, ScrollArea, Panel and
			// Row, and the calls below find that same Panel and ScrollArea instead of making new
			// ones.
			found.itemObj0 = Child(found, "Box/ScrollArea/Panel/Row");
			Child(found, "Box/ScrollArea/Panel").AddComponent<VerticalLayoutGroup>();
			var scrollArea = Child(found, "Box/ScrollArea");
			scrollArea.AddComponent<ScrollRect>();
			scrollArea.AddComponent<LayoutElement>();
			scrollArea.AddComponent<Mask>();
			scrollArea.AddComponent<Image>();
			Child(found.itemObj0.transform, "Text").AddComponent<Text>();
			// The row's button is linked back to its dialog, as the torch dialog's item is two
			// lines down.
			var row = Child<ItemsFoundDialogItem>(found.itemObj0.transform, "Button", depth: 1);
			row.itemsFoundDialog = found;
			Child<ItemIcon>(row, "Item", depth: 2);
			Child<ItemIcon>(view.dialogs.torchFound.item, "Item", depth: 2);
			view.dialogs.torchFound.item.itemsFoundDialog = view.dialogs.torchFound;
			Child(view.dialogs.modelessMessage, "Box/Texts/Caption").AddComponent<Text>();
			Child(view.dialogs.modelessMessage, "Box/Texts/Text").AddComponent<Text>();
			// The exit dialog starts inactive until the menu opens it.
			view.menu.exitDialog.gameObject.SetActive(false);

			// Actors and bosses share one prefab, as do the vertical and left doors.
			view.actorPrefab = view.bossPrefab = Prefab<ActorAnimator>(2);
			view.itemPrefab = Prefab<ItemAnimator>(2, item => item.ammoIcon.sharedMaterial = material);
			view.doorVerticalPrefab = view.doorLeftPrefab = Prefab<DoorAnimator>(2, door => {
				door.gameObject.AddComponent<Animator>();
				door.doorRenderer.sprite = sprite;
			});
			view.bombExplosionPrefab = Prefab<BombExplosion>(1);
			view.smokeBombPrefab = Prefab<SmokeBomb>(1, smoke => smoke.gameObject.AddComponent<Animator>());
			view.pixelEffectPrefab = Prefab<PixelEffect>(1);
			// One projectile prefab serves all seven projectile fields and every ammo description,
			// one description per AmmoType value.
			var projectile = Prefab<Projectile>(1, p => p.gameObject.AddComponent<SpriteRenderer>());
			view.projectilePrefab1 = view.projectilePrefab2 = view.projectilePrefab3 = projectile;
			view.harvestedSoulPrefab = view.projectileFireballPrefab = view.projectileSpellPrefab = view.projectileThrownItemPrefab = projectile;
			view.ammoDescriptions = Enum.GetValues(typeof(AmmoType)).Cast<AmmoType>()
				.Select(t => new AmmoDescription { ammoType = t, projectilePrefab = projectile, icon5x5 = sprite, icon7x7 = sprite }).ToArray();
			// The elevator beam is built by hand with an Effect child and made inactive like the
			// other prefabs.
			view.elevatorBeamPrefab = new GameObject("elevatorBeam");
			view.elevatorBeamPrefab.AddComponent<Animator>();
			Child(view.elevatorBeamPrefab.transform, "Effect").AddComponent<SpriteRenderer>();
			view.elevatorBeamPrefab.SetActive(false);
			// Each tile sprite is a fresh Sprite named after one name from TileNames.
			view.tileSprites.sprites = TileNames(view.mapView).Select(name => { var s = (Sprite)Activator.CreateInstance(typeof(Sprite), true); s.name = name; return s; }).ToArray();
			foreach (GameObject tile in new[] { view.mapView.tilePrefab, view.visibilityLayer.tilePrefab, view.visibilityLayer2.tilePrefab })
				tile.AddComponent<SpriteRenderer>();
			// Destroy removes the old camera object, which Unity does only at the end of the
			// frame. view.cam then becomes a Camera on the camera controller's object, which the
			// stage-complete canvas and stage camera share.
			UnityEngine.Object.Destroy(view.cam.gameObject);
			view.cam = view.camCtl.gameObject.AddComponent<Camera>();
			view.stageCompleteScreen.canvas.worldCamera = view.stageCompleteScreen.stageCam = view.cam;
			// All eleven flare prefab fields share one inactive Torch prefab.
			var flares = view.flares;
			flares.torchLeftPrefab = flares.torchRightPrefab = flares.torchUpPrefab = flares.torchDownPrefab = flares.lanternLeftPrefab = flares.lanternRightPrefab
				= flares.lanternUpPrefab = flares.lanternDownPrefab = flares.elevatorFlarePrefab = flares.torchFreePrefab = flares.harvestedSoulFlarePrefab = Prefab<Torch>(1);
		}

		/// <summary>
		/// A label layout of each size for every icon, each with its image and text.
		/// </summary>
		static void ArrangeGetEffects(GetEffects effects)
		{
			// One font material is shared by every label; each GetIcon value gets a description
			// with only its id set.
			var fontMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
			effects.effects = Enum.GetValues(typeof(GetIcon)).Cast<GetIcon>().Select(icon => new GetEffectDescription { id = icon }).ToArray();
			effects.getEffectPrefab = Prefab<GetEffect>(1, effect => {
				effect.gameObject.AddComponent<CanvasGroup>();
				// Three roots, Size0 to Size2, each with an Image child and a TextMeshPro text
				// child.
				effect.roots = Enumerable.Range(0, 3).Select(size => {
					GameObject root = Child(effect, "Size" + size);
					Child(root.transform, "Image").AddComponent<Image>();
					Child(root.transform, "Text").AddComponent<TMPro.TextMeshProUGUI>().fontSharedMaterial = fontMaterial;
					return root.AddComponent<RectTransform>();
				}).ToArray();
			});
		}

		/// <summary>
		/// Every tile sprite name the map view draws, with the hidden variants: the art's tile set
		/// has one sprite of each.
		/// </summary>
		static IEnumerable<string> TileNames(MapView mapView)
		{
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			// SetupLayers is private, so it is invoked through reflection to fill the private
			// hiddenTiles dictionary, which is then read the same way.
			typeof(MapView).GetMethod("SetupLayers", flags).Invoke(mapView, null);
			var hidden = (Dictionary<string, string>)typeof(MapView).GetField("hiddenTiles", flags).GetValue(mapView);
			// Each pair gives its key and its hidden name: the value, or the key plus _hidden when
			// the value is null. For a pair (x, null) the names are x and x_hidden. Empty names
			// are dropped, and Distinct removes names that several pairs share.
			return hidden.SelectMany(h => new[] { h.Key, h.Value ?? h.Key + "_hidden" }).Where(n => n != "").Distinct();
		}

		/// <summary>
		/// Slots as the popup's prefab has them: the named children InventorySlot looks up.
		/// </summary>
		static void Slots(InventoryPopup popup, int count, ItemClass itemClass)
		{
			// Each slot is a depth-1 InventorySlot named Slot0, Slot1 and so on. It gets the
			// Target, Inactive and Highlight children and an animated Icon, and is stored in order
			// in popup.items.
			popup.items = new InventorySlot[count];
			for (int i = 0; i < count; i++) {
				InventorySlot slot = Child<InventorySlot>(popup, "Slot" + i, depth: 1);
				slot.gameObject.AddComponent<Image>();
				slot.acceptedItemClass = itemClass;
				foreach (string child in new[] { "Target", "Inactive", "Highlight" })
					Child(slot, child);
				Child<ItemIcon>(slot, "Icon", depth: 2).gameObject.AddComponent<Animator>();
				popup.items[i] = slot;
			}
		}

		static T Add<T>(GameObject go) where T : Component
		{
			// GetComponent comes first, so a component that is already there is returned instead
			// of a second one being added.
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>
		/// A child at the path (missing objects on the way are made), with a T filled with placeholders
		/// to the depth (not awoken while a scene is being laid out).
		/// </summary>
		static T Child<T>(Component parent, string path, Action<T> arrange = null, int depth = 8) where T : Component
		{
			int last = path.LastIndexOf('/');
			// LoadScene builds T with its placeholders and runs the arrange action before the part
			// is named or parented.
			T part = UnityHost.LoadScene<T>(depth, arrange);
			part.name = path.Substring(last + 1);
			// With no '/' the part goes straight under the parent; otherwise the prefix path is
			// found or made first. For 'Icon/Value', last is 4, so the part is named Value and
			// goes under Icon. Passing false keeps its local position and scale.
			part.transform.SetParent(last < 0 ? parent.transform : Child(parent, path.Substring(0, last)).transform, false);
			return part;
		}

		/// <summary>
		/// The object at the path of names under the parent, made where missing.
		/// </summary>
		static GameObject Child(Component parent, string path)
		{
			Transform t = parent.transform;
			foreach (string name in path.Split('/')) {
				// Transform.Find is given a plain name here, so it searches only direct children,
				// matching one path segment at a time.
				Transform child = t.Find(name);
				if (child == null) {
					// New objects get a RectTransform, which takes the place of the plain
					// Transform, as UI children need.
					child = new GameObject(name).AddComponent<RectTransform>();
					child.SetParent(t, false);
				}
				t = child;
			}
			return t.gameObject;
		}

		static void Root(Component c, string name)
		{
			// With false, the local position, rotation and scale become the world values.
			c.transform.SetParent(null, false);
			c.name = name;
		}

		/// <summary>
		/// A prefab asset: a T with its placeholders, inactive and outside the scene's tree.
		/// </summary>
		static GameObject Prefab<T>(int depth, Action<T> arrange = null) where T : Component
		{
			T prefab = UnityHost.LoadScene<T>(depth, arrange);
			// The prefab is kept inactive, so its own components do not run while it sits in the
			// scene.
			prefab.gameObject.SetActive(false);
			return prefab.gameObject;
		}

		/// <summary>
		/// Blank placeholders give every reference its own new object, so one scene object (the
		/// dock, the drag controller, a popup) comes many times over. Each reference is pointed at
		/// one of them, as in a scene file: for a game component, the one the root holds if it
		/// holds one of that type, else the shallowest one held under the same field name by
		/// another kind of holder; the others go. Engine widgets (texts, buttons) are each their
		/// own.
		/// </summary>
		static void Wire(Component root)
		{
			// Depth counts ancestors up to the top of the hierarchy; a direct child of a root is
			// at depth 1.
			Func<Component, int> depth = c => { int d = 0; for (Transform t = c.transform; t.parent != null; t = t.parent) d++; return d; };
			var refs = new List<Tuple<MonoBehaviour, FieldInfo, Component>>();
			// Every serialized field of every behaviour under the root, inactive ones included,
			// that holds a live Component other than a Transform becomes a (holder, field, target)
			// reference. The c != null check uses Unity's equality, so destroyed targets are
			// skipped.
			foreach (MonoBehaviour m in root.GetComponentsInChildren<MonoBehaviour>(true))
				foreach (FieldInfo f in SerializedFields(m.GetType()))
					if (f.GetValue(m) is Component c && c != null && !(c is Transform))
						refs.Add(Tuple.Create(m, f, c));
			// A field type counts as a game type when it comes from the same assembly as
			// StageView; engine widgets do not.
			Func<Type, bool> game = t => t.Assembly == typeof(StageView).Assembly;
			// byRoot maps a game field type to the root's own target, only when the root has
			// exactly one field of that type; with two such fields, neither is used.
			var byRoot = refs.Where(r => r.Item1 == root && game(r.Item2.FieldType)).GroupBy(r => r.Item2.FieldType).Where(g => g.Count() == 1).ToDictionary(g => g.Key, g => g.Single().Item3);
			// byName keeps, for each field type and name, the reference whose target is
			// shallowest; OrderBy is stable, so ties go to the one found first.
			var byName = refs.GroupBy(r => Tuple.Create(r.Item2.FieldType, r.Item2.Name)).ToDictionary(g => g.Key, g => g.OrderBy(r => depth(r.Item3)).First());
			// The root's targets are kept, and so is the shallowest target of each name whose type
			// the root does not hold.
			var keep = new HashSet<Component>(byRoot.Values.Concat(byName.Where(n => !byRoot.ContainsKey(n.Key.Item1)).Select(n => n.Value.Item3)));
			var replaced = new HashSet<Component>();
			foreach (var r in refs) {
				Component c;
				// A type the root holds always wins; for example, every field of the dock's type
				// anywhere below is pointed at the root's dock.
				if (!byRoot.TryGetValue(r.Item2.FieldType, out c)) {
					// Holders of one type (two trajectories, three toggles) each have their own.
					var first = byName[Tuple.Create(r.Item2.FieldType, r.Item2.Name)];
					// Otherwise the shallowest same-named target is used, unless the holder has
					// the same type as that winner's holder or the field type is an engine type;
					// then the holder keeps its own.
					c = first.Item1.GetType() == r.Item1.GetType() || !game(r.Item2.FieldType) ? r.Item3 : first.Item3;
				}
				if (c != r.Item3) {
					r.Item2.SetValue(r.Item1, c);
					replaced.Add(r.Item3);
				}
			}
			// A replaced target is destroyed only when it is not kept and no kept component lies
			// under it, so shared children are not lost along with a discarded copy.
			foreach (Component c in replaced)
				if (c != null && !keep.Contains(c) && !c.GetComponentsInChildren<Component>(true).Any(keep.Contains))
					UnityEngine.Object.Destroy(c.gameObject);
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			// Walks from the type up through its base classes, stopping before MonoBehaviour;
			// DeclaredOnly lists each field once, on the class that declares it.
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false))
						yield return f;
		}

		/// <summary>
		/// The scene's input module (Unity's StandaloneInputModule).
		/// </summary>
		class InputModule : BaseInputModule { }
	}
}
