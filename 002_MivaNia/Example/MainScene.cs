// The scene that Unity would load for the client, made on the Unity stand-in without a scene file:
// Main and the singletons it and its screens find, each with blank placeholders for what the scene
// would hold, plus the named children, extra components and prefabs the screens look up.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MivaNia.MetaGame;
using MivaNia.Network;
using MivaNia.Util;

namespace MivaNia.Example
{
	public static class MainScene
	{
		/// <summary>
		/// Loads the scene; with a server address the client talks to it (EnvType.Custom), else to its
		/// default, EnvType.Local. Main's Awake runs last, as it needs the others; arrange runs just
		/// before it.
		/// </summary>
		public static Main Load(string serverAddress = null, Action<DebugSettings> debugSettings = null, Action<Main> arrange = null)
		{
			DebugSettings debug = UnityHost.LoadScene<DebugSettings>();
			if (debugSettings != null) debugSettings(debug);
			GameAPI api = UnityHost.LoadScene<GameAPI>();
			if (serverAddress != null) {
				api.Env = EnvType.Custom;
				api.customServerAddress = serverAddress;
			}
			UnityHost.LoadScene<EventSystem>();
			foreach (Type t in new[] { typeof(ConnectingDialog), typeof(TitleScreen), typeof(StoryAnimationController), typeof(Achievements),
				typeof(L10N), typeof(LocalNotifications), typeof(PushNotification), typeof(VersionUpgradeDialog), typeof(Icons),
				typeof(SoulCircleInfo), typeof(ClientSettings), typeof(UnarmedDialog), typeof(FacebookDialog), typeof(MaintenanceModeDialog) })
				typeof(UnityHost).GetMethod("LoadScene").MakeGenericMethod(t).Invoke(null, new object[] { 8, null });
			UnityHost.LoadScene<SoulCirclePopup>(arrange: p => {
				// The unlock buttons sit two levels down in their group.
				foreach (RectTransform unlock in new[] { p.unlockLeft, p.unlockRight }) {
					Transform group = Child<RectTransform>(p.transform, unlock.name + "Group/Buttons");
					unlock.SetParent(group);
				}
			});
			UnityHost.LoadScene<LoadingScreen>(arrange: l => { Add<Animator>(l.decrunch); Add<Animator>(l.shuffle); });
			UnityHost.LoadScene<SoulCircleDialog>(arrange: d => { Add<Canvas>(d.gameObject); Child<Button>(d.transform, "Tutorial/BgButton"); });
			UnityHost.LoadScene<RecapScreen>(arrange: r => {
				r.dismiss = new[] { Child<Button>(r.transform, "Dismiss") };
				Add<LayoutElement>(r.entryTemplate);
				Add<LayoutElement>(r.scrollView);
				Child<SocialPortrait>(r.entryTemplate.transform, "Portrait");
				Child<Text>(r.entryTemplate.transform, "Text");
			});
			UnityHost.LoadScene<WorldMapPopup>(arrange: p => {
				Child<Text>(p.enter.transform, "Text");
				Child<Text>(p.locked.transform, "Text");
				Child<Text>(p.highscoresTemplate.transform, "Position");
				Child<Text>(Child<SocialPortrait>(p.highscoresTemplate.transform, "Portrait").transform, "Score");
			});
			return UnityHost.LoadScene<Main>(arrange: m => {
				ArrangeMetaGame(m.metagameUI);
				if (arrange != null) arrange(m);
			});
		}

		/// <summary>
		/// What the meta-game screens find under their own objects in the scene.
		/// </summary>
		static void ArrangeMetaGame(MetaGameUI ui)
		{
			HeroGarageUI g = ui.garage;
			Add<Canvas>(g.gameObject);
			Add<ScrollRect>(g.gameObject);
			Add<Animator>(g.gameObject);
			Add<Animator>(g.herostatsSection.gameObject);
			Add<Button>(g.skillInfo);
			Add<CanvasGroup>(ui.garageOpenDialog.gameObject);
			Add<Animator>(ui.dungeonRewardsDialog.gameObject);
			foreach (string path in new[] { "Box1/XPBag/Amount", "Box1/GoldBag/Amount", "Box2/Text" })
				Child<Text>(ui.dungeonRewardsDialog.transform, path);
			ui.newItems.dismissButtons = new[] { Child<Button>(ui.newItems.transform, "Dismiss") };
			Child<Text>(g.upgradeTraitButton.transform, "Text");
			Child<Text>(g.sellItemUI.sellButton.transform, "Text");
			foreach (GarageSlotBehaviour slot in new[] { g.body, g.leftArm, g.rightArm })
				ArrangeSlot(slot);
			g.magicButtons = new[] { Clone(g.body, g.body.transform.parent), Clone(g.body, g.body.transform.parent) };
			g.slotPrefab = Clone(g.body, null).transform;
			ArrangeSoulIcon(g.soulIcon);
			g.slotsFullOverlay.modeNotices = Enum.GetNames(typeof(SlotsFullOverlay.Mode)).Select(mode => Child<RectTransform>(g.slotsFullOverlay.transform, mode).gameObject).ToArray();
			foreach (GameObject trait in new[] { g.traitUpgradeOverlay.strength, g.traitUpgradeOverlay.agility, g.traitUpgradeOverlay.brains }) {
				Child<Text>(Child<Text>(trait.transform, "ToValue").transform, "Arrow/FromValue");
				Child<Slider>(trait.transform, "Slider");
				Child<Image>(Child<Slider>(trait.transform, "SliderW").transform, "Fill Area/Fill");
			}

			HeroScroll scroll = g.scrollWheel;
			scroll.GetComponent<HorizontalScrollRect>().content = scroll.scrollContent;
			GameObject heroSlot = new GameObject("HeroSlot");
			Add<Animator>(heroSlot);
			Child<HeroIcon>(heroSlot.transform, "ImageContainer/Icon");
			Child<Image>(heroSlot.transform, "ImageContainer/Gradient");
			Child<HeroEnergyBar>(heroSlot.transform, "EnergyBar", bar => {
				bar.slider = Child<Slider>(bar.transform, "Slider");
				bar.symbol = Child<Image>(bar.transform, "Symbol");
				bar.number = Child<Text>(bar.transform, "Number");
			});
			scroll.slotPrefab = heroSlot;

			StatusBar bar = ui.statusBar;
			Child<Text>(bar.transform, "Gold/Amount");
			Child<Text>(bar.transform, "Gems/Amount");
			for (int i = 0; i < 5; i++)
				Child<Image>(bar.transform, "Lives/Life" + i);

			Shop shop = ui.shop;
			Add<Button>(shop.shopPurchaseUI.gameObject);
			for (int i = 0; i < 5; i++)
				Child<ShopTabButton>(shop.transform, "Panel/Tabs/" + (ShopTab)i);
			Child<HeroIcon>(shop.transform, "Panel/Tabs/Hero");
			Child<Button>(shop.transform, "BackButton");
			foreach (string text in new[] { "Title", "banner1/Text", "banner2/Text" })
				Child<Text>(shop.transform, "Panel/Shopkeeper/" + text);
			Child<Image>(shop.transform, "Panel/T/border");
			shop.ShelvePrefab = UnityHost.LoadScene<ShopShelve>(arrange: shelf => {
				Add<Image>(shelf.gameObject);
				Add<LayoutElement>(shelf.gameObject);
				Add<LayoutElement>(Child<Image>(shelf.transform, "ShelfUp").gameObject);
				Add<LayoutElement>(Child<Image>(shelf.transform, "ShelfDown").gameObject);
				for (int i = 0; i < 4; i++)
					Child<MetaGame.ShopItem>(shelf.transform, "Items/Item" + i, item => Add<Button>(item.icon.gameObject));
			}).gameObject;

			SoulCircleUI circles = ui.soulCircle;
			Add<LayoutElement>(circles.octagramTemplate.gameObject);
			Add<Canvas>(circles.octagramTemplate.gameObject);
			circles.octagramTemplate.enemySlots = Enumerable.Range(0, 7).Select(i => Child<SoulCircleEnemy>(circles.octagramTemplate.transform, "Enemy" + i)).ToArray();
			circles.pageNaviIcons = new[] { Child<Image>(circles.transform, "Page1") };
			circles.pageNaviButtons = new[] { Child<Button>(circles.transform, "Page1Button") };

			WorldMapUI map = ui.worldMap;
			Add<ScrollRect>(map.gameObject).content = Child<RectTransform>(map.transform, "Content/Bg").parent as RectTransform;
			Sprite[] sprites = Enumerable.Range(0, 6).Select(i => new Sprite { name = "dungeon" + i }).ToArray();
			map.IconSets = new[] { new DungeonIconSet { normal = sprites, gate = sprites, boss = sprites } };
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
			slot.GetComponent<Button>().targetGraphic = Add<Image>(slot.gameObject);
			Child<ItemIcon>(slot.transform, "Icon");
		}

		static void ArrangeSoulIcon(SoulIcon icon)
		{
			icon.slots = Enumerable.Range(0, 8).Select(i => new SoulIconSlot {
				slot = Child<Image>(icon.transform, "Slot" + i),
				slotOpen = Child<Image>(icon.transform, "SlotOpen" + i),
				slotFull = Child<Image>(icon.transform, "SlotFull" + i)
			}).ToArray();
		}

		static GarageSlotBehaviour Clone(GarageSlotBehaviour slot, Transform parent)
		{
			GarageSlotBehaviour copy = UnityEngine.Object.Instantiate(slot);
			if (parent != null) copy.transform.SetParent(parent);
			return copy;
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>
		/// A child at the path (missing objects on the way are made), with a T filled with placeholders.
		/// </summary>
		public static T Child<T>(Transform parent, string path, Action<T> arrange = null) where T : Component
		{
			string[] names = path.Split('/');
			for (int i = 0; i < names.Length - 1; i++) {
				Transform next = parent.Find(names[i]);
				if (next == null) {
					next = new GameObject(names[i]).AddComponent<RectTransform>();
					next.SetParent(parent);
				}
				parent = next;
			}
			T part = UnityHost.LoadScene<T>(arrange: arrange);
			part.gameObject.name = names[names.Length - 1];
			part.transform.SetParent(parent);
			return part;
		}
	}
}
