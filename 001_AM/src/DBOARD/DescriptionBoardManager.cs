/*
 * Fills in and lays out one floating description board, using a DescriptionBoardViewData that
 * selects one of six layouts. Awake caches the GameManager and hides the board with CanvasGroup
 * alpha 0 and inactive children. Init then stores the view data, applies THAI layout tweaks and
 * dispatches on Type to an Init variant. Each variant shows the children it needs, fills their
 * text and instantiates magic command prefabs into the chain, enhance or holder panels. Most
 * variants then start SetSubEffect, and card layouts also start SetCardPanel; these coroutines
 * size the shadow and place the sub-effect image and card panel from the board's measured height.
 * Grade icons and cards are added as new children each time a variant runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DBOARD
{
	/// <summary>
	/// Scene references are wired in the inspector. Awake deactivates most of them, and each Init
	/// variant turns back on only the ones its layout uses.
	/// </summary>
	public class DescriptionBoardManager : MonoBehaviour
	{
		/// <summary>
		/// Only its Image color is changed here, by EnableButton.
		/// </summary>
		[SerializeField] public GameObject _commitButton;
		[SerializeField] private GameObject _textName;
		[SerializeField] private GameObject _textDescription;
		[SerializeField] private GameObject _textCount_A;
		[SerializeField] private GameObject _textCount_B;
		[SerializeField] private GameObject _imageLine;
		[SerializeField] private GameObject _imageTextParent;
		[SerializeField] private GameObject _imageBack;
		[SerializeField] private GameObject _imageBoard;
		[SerializeField] private GameObject _imageBoardShadow;
		[SerializeField] private GameObject _textEffect;
		[SerializeField] private GameObject _textEpisode;
		/// <summary>
		/// Serialized so it can be seen in the inspector, but Init overwrites it. Every Init
		/// variant, SetSubEffect and SetCardPanel read from it, so Init must assign it before any
		/// of them run.
		/// </summary>
		[SerializeField] private DescriptionBoardViewData _viewData;
		/// <summary>
		/// _panelChainImage is the container that SetCardPanel moves under the board and reveals.
		/// _panelChainA and _panelChainB receive the left and right cards, and _panelChainValue
		/// shows the "+VALUE" text between them.
		/// </summary>
		[SerializeField] private GameObject _panelChainImage;
		[SerializeField] private GameObject _panelChainA;
		[SerializeField] private GameObject _panelChainB;
		[SerializeField] private GameObject _panelChainValue;
		/// <summary>
		/// Instantiated once for every card shown. The instance must carry a MagicCommandManager,
		/// because every card path calls Init and a view setter on it.
		/// </summary>
		[SerializeField] private GameObject _magicCommandPrefab;
		[SerializeField] private GameObject _panelEnhance;

		/// <summary>
		/// Swapped in by InitQuest. InitDetail also reuses _imageBoard_Quest as the shadow sprite.
		/// </summary>
		[SerializeField] private Sprite _imageBoard_Quest;
		[SerializeField] private Sprite _imageLine_Quest;
		[SerializeField] private GameObject _imageAllow;
		/// <summary>
		/// Holds the cards of a MAGIC_HOLDER amulet. The cards are created under _panelChainB and
		/// then moved here.
		/// </summary>
		[SerializeField] private GameObject _panelHolder;

		[SerializeField] private GameObject _textEffect_sub;
		[SerializeField] private GameObject _panelDifficulty;

		/// <summary>
		/// Stars created by ShowDifficulty, kept so the next call can destroy them before it builds
		/// a new row.
		/// </summary>
		List<GameObject> _starObjDifficultys = new List<GameObject>();
		[SerializeField] private GameObject _textLostAmuletDesc;

		/// <summary>
		/// Positioned one unit below the board by SetSubEffect. It is shown only when there is
		/// sub-effect text and the name is not the localized unknown string.
		/// </summary>
		[SerializeField] private GameObject _imageEffect_sub;
		/// <summary>
		/// Awake and Init check this for null. InitMagic and Initdefault use it without a check
		/// whenever maxGrade is nonzero, so any board that shows grades needs it assigned.
		/// </summary>
		[SerializeField] private GameObject _panelGrade;
		[SerializeField] private GameObject _spriteGrade;


		/// <summary>
		/// Both are cached in Awake. _systemVariable supplies the colors used by EnableButton.
		/// </summary>
		GameManager _gameManager;
		SYS.SystemVariableMaster _systemVariable;

		/// <summary>
		/// Runs before Init. GameObject.Find returns null when no object named "GameManager"
		/// exists, and the GetComponent call after it would then throw. Alpha 0 hides the board
		/// while keeping its GameObject active, so Init can still start coroutines on it.
		/// </summary>
		void Awake ()
		{
			_gameManager = GameObject.Find ("GameManager").GetComponent <GameManager> ();
			_systemVariable = _gameManager.systemVariableMaster;
			this.gameObject.GetComponent <CanvasGroup> ().alpha = 0.0f;
			this._textName.SetActive (false);
			this._textDescription.SetActive (false);
			this._textEffect.SetActive (false);
			this._textEpisode.SetActive (false);
			this._imageLine.SetActive (false);
			this._imageBack.SetActive (false);
			this._panelHolder.SetActive (false);
			this._textCount_A.SetActive (false);
			this._textCount_B.SetActive (false);
			this._textEffect_sub.SetActive (false);
			this._imageEffect_sub.SetActive (false);
			this._textLostAmuletDesc.SetActive (false);
			if (this._panelGrade != null)
			{
				this._panelGrade.SetActive (false);
			}

		}


		//Init
		public void Init (DescriptionBoardViewData viewData)
		{
			_viewData = viewData;
			if (SingletonMonoBehaviour<GameManager>.Ins.LANG == COMDATA.ELANG.THAI)
			{
				// fontSizeMax only takes effect when TextMeshPro auto-sizing is on for the name
				// text.
				_textEffect.GetComponent<TextMeshProUGUI>().lineSpacing = 20f;
				_textName.GetComponent<TextMeshProUGUI>().fontSizeMax= 12f;
				_textName.GetComponent<RectTransform>().localPosition = new Vector3(0f, -3f);
				if (this._panelGrade != null)
				{
					_panelGrade.GetComponent<GridLayoutGroup>().cellSize = new Vector2(8f, 8f);
				}

				// The null check guards only this line. SetSubEffect and SetCardPanel read
				// VerticalLayoutGroup.padding without a check, so every layout that starts them
				// needs that component on _imageBoard.
				if (_imageBoard.GetComponent<VerticalLayoutGroup>()!=null)
				{
					_imageBoard.GetComponent<VerticalLayoutGroup>().padding.top = 52;
				
				}
			}

			// AMULET and AMULET_MULTI both go through InitAmulet. Any Type not listed falls to
			// Initdefault.
			switch (this._viewData.Type)
			{
				case COMDATA.EBOARD.MAGIC:
					InitMagic ();
					break;
				case COMDATA.EBOARD.ABILITY:
					InitAbility ();
					break;
				case COMDATA.EBOARD.AMULET:
					InitAmulet ();
					break;
				case COMDATA.EBOARD.AMULET_MULTI:
					InitAmulet (multi: true);
					break;
				case COMDATA.EBOARD.QUEST:
					InitQuest ();
					break;
				case COMDATA.EBOARD.DETAIL:
					InitDetail ();
					break;
				default:
					Initdefault ();
					break;
			}
			// This runs after the variant, so the modal backdrop is added for every board type,
			// including the early-return paths.
			if (this._viewData.Modal)
			{
				this._imageBack.SetActive (true);
			}
		}

		/// <summary>
		/// Shows name, description and effect, with the effect tinted by EffectColor. The episode
		/// text is cleared but stays inactive. Optional grade icons are built, then SetSubEffect
		/// finishes the layout with a 187-wide shadow.
		/// </summary>
		void InitMagic ()
		{
			this.gameObject.GetComponent <CanvasGroup> ().alpha = 1.0f;
			this._textName.SetActive (true);
			this._textEffect.SetActive (true);
			this._imageLine.SetActive (true);
			this._textDescription.SetActive (true);
			this._textEffect.GetComponent <TextMeshProUGUI> ().color = this._viewData.EffectColor;
			this._textName.GetComponent <TextMeshProUGUI> ().text = this._viewData.Name;
			this._textDescription.GetComponent <TextMeshProUGUI> ().text = this._viewData.Desc;
			this._textEffect.GetComponent <TextMeshProUGUI> ().text = this._viewData.Effect;
			// Cleared even though this layout never activates the episode object.
			this._textEpisode.GetComponent <TextMeshProUGUI> ().text = "";
			if (this._viewData.maxGrade != 0)
			{
				this._panelGrade.SetActive (true);
				// Builds one icon per grade slot; the first `grade` slots are lit. For example,
				// maxGrade 5 and grade 2 give shining red icons at slots 0 and 1 and black icons
				// at slots 2 to 4.
				for (int i = 0; i < this._viewData.maxGrade; i++)
				{
					GameObject grade = GameObject.Instantiate (this._spriteGrade);
					if (i < this._viewData.grade)
					{
						grade.GetComponent <Image> ().color = Color.red;
						grade.GetComponent <Coffee.UIExtensions.UIShiny> ().Play (true);
					}
					else
					{
						grade.GetComponent <Image> ().color = Color.black;
					}
					grade.transform.SetParent (this._panelGrade.transform);
				}
				// The panel width grows with the slot count while its height is kept. With
				// maxGrade 5 the width is 10 + 10.5 × 5 = 62.5.
				this._panelGrade.GetComponent <RectTransform> ().sizeDelta = new Vector2 (10f + 10.5f * this._viewData.maxGrade, this._panelGrade.GetComponent <RectTransform> ().sizeDelta.y);
			}
			StartCoroutine (this.SetSubEffect (187));
		}

		/// <summary>
		/// Counts line breaks as the number of split pieces minus one. For example, "a\nb\nc"
		/// splits into 3 pieces and gives 2, and an empty string gives 0. Null input throws. Since
		/// "\r\n" is listed first, a Windows break counts once.
		/// </summary>
		static int CountNewLines(string input)
		{
			return input.Split(new[] { "\r\n", "\n", "\r", System.Environment.NewLine }, System.StringSplitOptions.None).Length - 1;
		}
		/// <summary>
		/// Waits one frame so the layout system has resized the board after new stars or text. Then
		/// it copies the board's rect height onto the shadow and keeps the shadow's own width.
		/// ShowDifficulty starts it.
		/// </summary>
		IEnumerator UpdateShadow()
		{
			yield return null;
			_imageBoardShadow.GetComponent<RectTransform> ().sizeDelta = new Vector2 (_imageBoardShadow.GetComponent<RectTransform> ().sizeDelta.x, _imageBoard.GetComponent<RectTransform> ().rect.height);
		}

		/// <summary>
		/// This coroutine never yields before its last line, so StartCoroutine runs all of the
		/// layout work at once, inside the calling Init method. `width` becomes the shadow's width:
		/// 300 for quests and 187 elsewhere.
		/// </summary>
		IEnumerator SetSubEffect (float width = 187f)
		{
			// Effect text with fewer than two line breaks, such as "x\ny" with one, gets bottom
			// padding 30. Any value of 100 or more is left alone. This keeps the 120 that
			// SetCardPanel sets before its first yield, because card layouts start SetCardPanel
			// before this coroutine.
			if (CountNewLines(_textEffect.GetComponent<TextMeshProUGUI>().text) < 2 && _imageBoard.GetComponent<VerticalLayoutGroup> ().padding.bottom < 100)
			{
				_imageBoard.GetComponent<VerticalLayoutGroup> ().padding.bottom = 30;
			}
			// The sub-effect text is shown for any non-empty Effect_sub. Its background image is
			// skipped when Name equals the localized unknown string.
			if (this._viewData.Effect_sub != null && this._viewData.Effect_sub != "")
			{
				if (this._viewData.Name != SingletonMonoBehaviour<UtilityManager>.Ins.GetString (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNKNOWN.ToString ()))
				{
					this._imageEffect_sub.SetActive (true);
				}
				this._textEffect_sub.SetActive (true);
				this._textEffect_sub.GetComponent <TextMeshProUGUI> ().text = this._viewData.Effect_sub;
			}
			// Forces text and layout to rebuild now, so rect.height below already includes the new
			// text and padding instead of last frame's size.
			Canvas.ForceUpdateCanvases ();
			LayoutRebuilder.ForceRebuildLayoutImmediate (_imageBoard.GetComponent<RectTransform> ());
			_imageBoardShadow.GetComponent<RectTransform>().sizeDelta = new Vector2(width, _imageBoard.GetComponent<RectTransform>().rect.height);
			RectTransform boardRext = this._imageBoard.GetComponent <RectTransform> ();
			RectTransform imageEffectSubRect = this._imageEffect_sub.GetComponent <RectTransform> ();
			float margin = 1.0f;
			// Places the sub-effect image one unit below the board's bottom edge. For example, a
			// board at anchored y 0 with height 150 puts the image at y -151.
			float yAnchoredPosition = boardRext.anchoredPosition.y - boardRext.rect.height - margin;
			imageEffectSubRect.anchoredPosition = new Vector2 (imageEffectSubRect.anchoredPosition.x, yAnchoredPosition);
			yield return null;
		}

		/// <summary>
		/// Reserves 120 units of bottom padding for the card panel, then waits a frame for the
		/// layout to apply it. It then places `bottom` 55 units above the board's new bottom edge
		/// and reveals it. `bottom` must have a CanvasGroup.
		/// </summary>
		IEnumerator SetCardPanel (GameObject bottom)
		{
			this._imageBoard.GetComponent<VerticalLayoutGroup> ().padding.bottom = 120;
			yield return null;
			RectTransform boardRext = this._imageBoard.GetComponent <RectTransform> ();
			RectTransform subRectTransform = bottom.GetComponent <RectTransform> ();
			// Example: with board anchored y 0 and height 200 after the padding change, the panel
			// goes to y -145. Because of the frame wait, the height also includes any rebuild
			// SetSubEffect did in the same Init call.
			float yAnchoredPosition = boardRext.anchoredPosition.y - boardRext.rect.height + 55f;
			subRectTransform.anchoredPosition = new Vector2 (subRectTransform.anchoredPosition.x, yAnchoredPosition);
			bottom.GetComponent <CanvasGroup> ().alpha = 1.0f;
		}

		/// <summary>
		/// Fills name, description, effect and episode for an ability. Closed abilities stop after
		/// the text. Otherwise the ability's eVALUTYPE picks which cards and hold counts to add
		/// before the usual SetSubEffect.
		/// </summary>
		void InitAbility ()
		{
			this.gameObject.GetComponent <CanvasGroup> ().alpha = 1.0f;
			this._textName.SetActive (true);
			this._textDescription.SetActive (true);
			this._textEffect.SetActive (true);
			this._textEpisode.SetActive (true);
			this._imageLine.SetActive (true);
			// Both counts start hidden. Each case re-enables them only when LibraryFLG is false,
			// but still writes their text.
			this._textCount_A.SetActive (false);
			this._textCount_B.SetActive (false);
			this._textName.GetComponent <TextMeshProUGUI> ().text = this._viewData.Name;
			this._textDescription.GetComponent <TextMeshProUGUI> ().text = this._viewData.Desc;
			this._textEffect.GetComponent <TextMeshProUGUI> ().text = this._viewData.Effect;
			this._textEpisode.GetComponent <TextMeshProUGUI> ().text = this._viewData.Episode;

			// A closed ability shows only its text; no cards, counts or card panel are built.
			if (this._viewData.Closed)
			{
				StartCoroutine (this.SetSubEffect (187));
				return;
			}
			StringConv stringConv = new StringConv ();
			ABILITY.EABILITYTYPE type = this._viewData.Ability.eVALUTYPE;
			switch (type)
			{
				// Shows one card, the ability's ENHANCE_MAGICID, under _panelEnhance. It also
				// replaces the name with that magic's localized name plus "+". The magic must
				// exist in magicMaster, because its ID is read without a null check.
				case ABILITY.EABILITYTYPE.MAGIC_ENHANCE:
					this._imageAllow.SetActive (false);
					if (!_viewData.LibraryFLG)
					{
						this._textCount_A.SetActive (true);
					}

					stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HOLD_COUNT);
					stringConv.VALUE = this._viewData.CountA.ToString ();
					this._textCount_A.GetComponent <TextMeshProUGUI> ().text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv (stringConv, false);
					// Moves count A to x 0 and keeps its y. In the two-count cases both counts
					// keep their scene positions.
					this._textCount_A.transform.localPosition = new Vector3 (0, this._textCount_A.transform.localPosition.y);
					GameObject enhanceCommandPrefab = GameObject.Instantiate (this._magicCommandPrefab);
					enhanceCommandPrefab.transform.SetParent (this._panelEnhance.transform);
					enhanceCommandPrefab.transform.localPosition = Vector3.zero;
					MagicCommandManager.MagicViewData enhance = new MagicCommandManager.MagicViewData ();
					enhance.MagicPosition = COMDATA.COMMANDID.NONE;
					enhance.Magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
						m => m.ID == this._viewData.Ability.ENHANCE_MAGICID
					);
					enhance.Value = 0;
					enhance.Cost = 0;
					enhance.SEQ = 0;
					// Cards take this board's Canvas sortingOrder, so this object needs a Canvas
					// component.
					enhance.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
					this._textName.GetComponent <TextMeshProUGUI> ().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N (COMDATA.ESTRINGTABLE.INPUT, enhance.Magic.ID.ToString ()) + "+";
					enhanceCommandPrefab.GetComponent <MagicCommandManager> ().Init (enhance, null);
					enhanceCommandPrefab.GetComponent <MagicCommandManager> ().SetDescriptionView ();
					StartCoroutine (SetCardPanel (this._panelChainImage));
					break;
				// When flexed is true, the real FlexA and FlexB magics are shown with both hold
				// counts and the "+VALUE" text. Otherwise both slots show the same fixed magic
				// through SetDescriptionViewFlex with the A and B flex icons, and no counts or
				// value are written.
				case ABILITY.EABILITYTYPE.FLEX_COMBO_PLUS:

					if (this._viewData.flexed == true)
					{
						if (!_viewData.LibraryFLG)
						{
							this._textCount_A.SetActive (true);
							this._textCount_B.SetActive (true);
						}

						GameObject magicCommandPrefabA = GameObject.Instantiate (this._magicCommandPrefab);
						magicCommandPrefabA.transform.SetParent (this._panelChainA.transform);
						magicCommandPrefabA.transform.localPosition = Vector3.zero;
						MagicCommandManager.MagicViewData magicViewDataA = new MagicCommandManager.MagicViewData ();
						magicViewDataA.MagicPosition = COMDATA.COMMANDID.NONE;
						magicViewDataA.Magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
							m => m.ID == this._viewData.FlexA
						);
						magicViewDataA.Value = 0;
						magicViewDataA.Cost = 0;
						magicViewDataA.SEQ = 0;
						magicViewDataA.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
						magicCommandPrefabA.GetComponent <MagicCommandManager> ().Init (magicViewDataA, null);
						magicCommandPrefabA.GetComponent <MagicCommandManager> ().SetDescriptionView ();
						GameObject magicCommandPrefabB = GameObject.Instantiate (this._magicCommandPrefab);
						magicCommandPrefabB.transform.SetParent (this._panelChainB.transform);
						magicCommandPrefabB.transform.localPosition = Vector3.zero;
						MagicCommandManager.MagicViewData magicViewDataB = new MagicCommandManager.MagicViewData ();
						magicViewDataB.MagicPosition = COMDATA.COMMANDID.NONE;
						magicViewDataB.Magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
							m => m.ID == this._viewData.FlexB
						);
						magicViewDataB.Value = 0;
						magicViewDataB.Cost = 0;
						magicViewDataB.SEQ = 0;
						magicViewDataB.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
						magicCommandPrefabB.GetComponent <MagicCommandManager> ().Init (magicViewDataB, null);
						magicCommandPrefabB.GetComponent <MagicCommandManager> ().SetDescriptionView ();
						this._panelChainValue.GetComponent <TextMeshProUGUI> ().text = "+" + this._viewData.Ability.VALUE.ToString ();
						stringConv = new StringConv ();
						stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HOLD_COUNT);
						stringConv.VALUE = this._viewData.CountA.ToString ();
						this._textCount_A.GetComponent <TextMeshProUGUI> ().text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv (stringConv, false);
						stringConv = new StringConv ();
						stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HOLD_COUNT);
						stringConv.VALUE = this._viewData.CountB.ToString ();
						this._textCount_B.GetComponent <TextMeshProUGUI> ().text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv (stringConv, false);
					}
					else
					{
						GameObject magicCommandPrefabA = GameObject.Instantiate (this._magicCommandPrefab);
						magicCommandPrefabA.transform.SetParent (this._panelChainA.transform);
						magicCommandPrefabA.transform.localPosition = Vector3.zero;
						MagicCommandManager.MagicViewData magicViewDataA = new MagicCommandManager.MagicViewData ();
						magicViewDataA.MagicPosition = COMDATA.COMMANDID.NONE;
						magicViewDataA.Magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
							m => m.ID == MAGIC.EMAGICID.MG_KaryuNoTekken_1
						);
						magicViewDataA.Value = 0;
						magicViewDataA.Cost = 0;
						magicViewDataA.SEQ = 0;
						magicViewDataA.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
						magicCommandPrefabA.GetComponent <MagicCommandManager> ().Init (magicViewDataA, null);
						magicCommandPrefabA.GetComponent <MagicCommandManager> ().SetDescriptionViewFlex (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageFlexIconA);
						GameObject magicCommandPrefabB = GameObject.Instantiate (this._magicCommandPrefab);
						magicCommandPrefabB.transform.SetParent (this._panelChainB.transform);
						magicCommandPrefabB.transform.localPosition = Vector3.zero;
						MagicCommandManager.MagicViewData magicViewDataB = new MagicCommandManager.MagicViewData ();
						magicViewDataB.MagicPosition = COMDATA.COMMANDID.NONE;
						magicViewDataB.Magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
							m => m.ID == MAGIC.EMAGICID.MG_KaryuNoTekken_1
						);
						magicViewDataB.Value = 0;
						magicViewDataB.Cost = 0;
						magicViewDataB.SEQ = 0;
						magicViewDataB.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
						magicCommandPrefabB.GetComponent <MagicCommandManager> ().Init (magicViewDataB, null);
						magicCommandPrefabB.GetComponent <MagicCommandManager> ().SetDescriptionViewFlex (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemImage.ImageFlexIconB);
					}
					StartCoroutine (SetCardPanel (this._panelChainImage));
					break;
				// Needs exactly two entries in CONBOs: entry 0 goes to chain A and entry 1 to
				// chain B. Count objects are turned on before this check, and the early return
				// also skips SetCardPanel and SetSubEffect.
				case ABILITY.EABILITYTYPE.COMBO_PLUS:
				case ABILITY.EABILITYTYPE.COMBO_PLUS_EX:
					if (!_viewData.LibraryFLG)
					{
						this._textCount_A.SetActive (true);
						this._textCount_B.SetActive (true);
					}
					// Returning here leaves the board unrebuilt, and the count texts keep whatever
					// text they already had.
					if (this._viewData.Ability.CONBOs.Count != 2)
					{
						return;
					}

					GameObject comboPrefabA = GameObject.Instantiate (this._magicCommandPrefab);
					comboPrefabA.transform.SetParent (this._panelChainA.transform);
					comboPrefabA.transform.localPosition = Vector3.zero;
					MagicCommandManager.MagicViewData comboA = new MagicCommandManager.MagicViewData ();
					comboA.MagicPosition = COMDATA.COMMANDID.NONE;
					comboA.Magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
						m => m.ID == this._viewData.Ability.CONBOs [0]
					);
					comboA.Value = 0;
					comboA.Cost = 0;
					comboA.SEQ = 0;
					comboA.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
					comboPrefabA.GetComponent <MagicCommandManager> ().Init (comboA, null);
					comboPrefabA.GetComponent <MagicCommandManager> ().SetDescriptionView ();

					GameObject comboPrefabB = GameObject.Instantiate (this._magicCommandPrefab);
					comboPrefabB.transform.SetParent (this._panelChainB.transform);
					comboPrefabB.transform.localPosition = Vector3.zero;
					MagicCommandManager.MagicViewData comboB = new MagicCommandManager.MagicViewData ();
					comboB.MagicPosition = COMDATA.COMMANDID.NONE;
					comboB.Magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
						m => m.ID == this._viewData.Ability.CONBOs [1]
					);
					comboB.Value = 0;
					comboB.Cost = 0;
					comboB.SEQ = 0;
					comboB.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
					comboPrefabB.GetComponent <MagicCommandManager> ().Init (comboB, null);
					comboPrefabB.GetComponent <MagicCommandManager> ().SetDescriptionView ();
	
					this._panelChainValue.GetComponent <TextMeshProUGUI> ().text = "+" + this._viewData.Ability.VALUE.ToString ();
					stringConv = new StringConv ();
					stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HOLD_COUNT);
					stringConv.VALUE = this._viewData.CountA.ToString ();
					this._textCount_A.GetComponent <TextMeshProUGUI> ().text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv (stringConv, false);
					stringConv = new StringConv ();
					stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HOLD_COUNT);
					stringConv.VALUE = this._viewData.CountB.ToString ();
					this._textCount_B.GetComponent <TextMeshProUGUI> ().text = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv (stringConv, false);
					StartCoroutine (SetCardPanel (this._panelChainImage));
					break;
			}
			// Runs for every open ability, including types that match no case and add no cards.
			StartCoroutine (this.SetSubEffect (187));
		}

		/// <summary>
		/// Fills the same texts as an ability, tinted by EffectColor, and adds the lost note when
		/// `lost` is set. Only the first AMULETVALUES entry decides which cards to build. A null
		/// amulet or an empty value list stops after SetSubEffect.
		/// </summary>
		void InitAmulet (bool multi = false)
		{
			this.gameObject.GetComponent <CanvasGroup> ().alpha = 1.0f;
			this._textDescription.SetActive (true);
			this._textName.SetActive (true);
			this._textEffect.SetActive (true);
			this._imageLine.SetActive (true);
			this._textEpisode.SetActive (true);
			this._textEffect.GetComponent <TextMeshProUGUI> ().color = this._viewData.EffectColor;
			this._textName.GetComponent <TextMeshProUGUI> ().text = this._viewData.Name;
			this._textDescription.GetComponent <TextMeshProUGUI> ().text = this._viewData.Desc;
			this._textEffect.GetComponent <TextMeshProUGUI> ().text = this._viewData.Effect;
			this._textEpisode.GetComponent <TextMeshProUGUI> ().text = this._viewData.Episode;

			if (this._viewData.lost)
			{
				this._textLostAmuletDesc.SetActive (true);
			}

			if (this._viewData.Amulet == null)
			{
				StartCoroutine (this.SetSubEffect (187));
				return;
			}
			if (this._viewData.Amulet.AMULETVALUES == null || this._viewData.Amulet.AMULETVALUES.Count == 0)
			{
				StartCoroutine (this.SetSubEffect (187));
				return;
			}

			AMULET.EAMULETYTYPE type = this._viewData.Amulet.AMULETVALUES [0].eAMULETYTYPE;
			switch (type)
			{
				// Adds one card per entry in eX_MAGIC_LIST. Each card is created under
				// _panelChainB, then moved into _panelHolder at the end of the loop. Every ID must
				// exist in magicMaster, because the Find result is used without a null check.
				case AMULET.EAMULETYTYPE.MAGIC_HOLDER:
					this._panelHolder.SetActive (true);
					Debug.Log ("before:" + this._textEffect.transform.localPosition.y.ToString ());
					foreach (MAGIC.EMAGICID magicId in this._viewData.Amulet.AMULETVALUES [0].eX_MAGIC_LIST)
					{
						GameObject holderCommandPrefab = GameObject.Instantiate (this._magicCommandPrefab);
						holderCommandPrefab.transform.SetParent (this._panelChainB.transform);
						holderCommandPrefab.transform.localPosition = Vector3.zero;
						MagicCommandManager.MagicViewData magicViewData = new MagicCommandManager.MagicViewData ();
						magicViewData.MagicPosition = COMDATA.COMMANDID.NONE;
						magicViewData.Magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
							m => m.ID == magicId
						);
						MAGIC.Magic cardMagic;
						// For an EXCard entry the card shows a clone made with eSINGULAR NONE;
						// otherwise it shows the master entry itself. Value and cost come from
						// whichever magic is shown.
						if (this._viewData.Amulet.AMULETVALUES [0].EXCard)
						{
							MAGIC.ExMagic exMagic = new MAGIC.ExMagic ()
							{
								eSINGULAR = MAGIC.ESINGULAR.NONE
							};
							cardMagic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
								m => m.ID == magicId
							).CloneMagic (exMagic, true);
						}
						else
						{
							cardMagic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (
								m => m.ID == magicId
							);
						}
						magicViewData.Magic = cardMagic;
						magicViewData.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower (cardMagic);
						magicViewData.Cost = cardMagic.MPCOST;
						magicViewData.SEQ = 0;
						magicViewData.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
						holderCommandPrefab.GetComponent <MagicCommandManager> ().Init (magicViewData, null);
						holderCommandPrefab.GetComponent <MagicCommandManager> ().SetLibraryView (true);
						holderCommandPrefab.transform.SetParent (this._panelHolder.transform);
					}
					// Lost holder amulets move the name to y 7 and the description to y 50, the
					// same shift used for SKILL_ADD enhance skills.
					if (this._viewData.lost)
					{
						this._textName.transform.localPosition = new Vector3 (this._textName.transform.localPosition.x, 7.0f);
						this._textDescription.transform.localPosition = new Vector3 (this._textDescription.transform.localPosition.x, 50.0f);
					}
					StartCoroutine (SetCardPanel (this._panelHolder));
					break;
				// Shows the base magic in chain A and its replacement in chain B, each with
				// CalcBasePower and MP cost. Both MagicChange IDs must exist in magicMaster.
				case AMULET.EAMULETYTYPE.MAGIC_CHANGE:
					GameObject changeCommandPrefabA = GameObject.Instantiate (this._magicCommandPrefab);
					changeCommandPrefabA.transform.SetParent (this._panelChainA.transform);
					changeCommandPrefabA.transform.localPosition = Vector3.zero;
					MagicCommandManager.MagicViewData magicViewDataA = new MagicCommandManager.MagicViewData ();
					magicViewDataA.MagicPosition = COMDATA.COMMANDID.NONE;
					MAGIC.Magic basemagic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (m => m.ID == this._viewData.Amulet.AMULETVALUES [0].MagicChange.BaseMagic);
					magicViewDataA.Magic = basemagic;
					magicViewDataA.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower (basemagic);
					magicViewDataA.Cost = basemagic.MPCOST;
					magicViewDataA.SEQ = 0;
					magicViewDataA.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
					changeCommandPrefabA.GetComponent <MagicCommandManager> ().Init (magicViewDataA, null);
					changeCommandPrefabA.GetComponent <MagicCommandManager> ().SetLibraryView (true);

					GameObject changeCommandPrefabB = GameObject.Instantiate (this._magicCommandPrefab);
					changeCommandPrefabB.transform.SetParent (this._panelChainB.transform);
					changeCommandPrefabB.transform.localPosition = Vector3.zero;
					MagicCommandManager.MagicViewData magicViewDataB = new MagicCommandManager.MagicViewData ();
					magicViewDataB.MagicPosition = COMDATA.COMMANDID.NONE;
					MAGIC.Magic magic = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find (m => m.ID == this._viewData.Amulet.AMULETVALUES [0].MagicChange.ChangeMagic);
					magicViewDataB.Magic = magic;
					magicViewDataB.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower (magic);
					magicViewDataB.Cost = magic.MPCOST;
					magicViewDataB.SEQ = 0;
					magicViewDataB.SortingOder = this.gameObject.GetComponent <Canvas> ().sortingOrder;
					changeCommandPrefabB.GetComponent <MagicCommandManager> ().Init (magicViewDataB, null);
					changeCommandPrefabB.GetComponent <MagicCommandManager> ().SetLibraryView (true);

					StartCoroutine (SetCardPanel (this._panelChainImage));
					break;
				// Adds no cards. The ability in ADD_SKILL must exist, since eVALUTYPE is read
				// straight from Find. Only MAGIC_ENHANCE skills shift the name and description.
				case AMULET.EAMULETYTYPE.SKILL_ADD:
					if (SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find (s => s.ID == this._viewData.Amulet.AMULETVALUES [0].ADD_SKILL).eVALUTYPE == ABILITY.EABILITYTYPE.MAGIC_ENHANCE)
					{
						this._textName.transform.localPosition = new Vector3 (this._textName.transform.localPosition.x, 7.0f);
						this._textDescription.transform.localPosition = new Vector3 (this._textDescription.transform.localPosition.x, 50.0f);
					}
					break;
			}
			bool instant = this._viewData.Amulet.INSTANT_FLG;

			StartCoroutine (this.SetSubEffect (187));
		}

		/// <summary>
		/// Restyles the board for a quest: 300-wide board and shadow with the quest sprites, a
		/// 250-wide line and name, and a 270-wide effect moved to y -20. Description and episode
		/// are cleared. The effect text comes from ShowDifficulty when DifficultyTotal is nonzero,
		/// otherwise straight from Effect.
		/// </summary>
		void InitQuest ()
		{
			this.gameObject.GetComponent <CanvasGroup> ().alpha = 1.0f;
			this._textName.SetActive (true);
			this._textEffect.SetActive (true);
			this._imageLine.SetActive (true);
			this._imageLine.SetActive (true);
			this._imageBoard.GetComponent <RectTransform>().sizeDelta = new Vector2(300f, _imageBoard.GetComponent <RectTransform>().sizeDelta.y);
			this._imageBoard.GetComponent <Image> ().sprite = this._imageBoard_Quest;
			// The height here is the board's sizeDelta before layout. SetSubEffect replaces it
			// with the rebuilt rect height.
			this._imageBoardShadow.GetComponent <RectTransform>().sizeDelta = new Vector2(300f, _imageBoard.GetComponent <RectTransform>().sizeDelta.y);
			this._imageBoardShadow.GetComponent <Image> ().sprite = this._imageBoard_Quest;
			this._imageLine.GetComponent <RectTransform> ().sizeDelta = new Vector2 (250f, this._imageLine.GetComponent <RectTransform> ().sizeDelta.y);
			this._imageLine.GetComponent <Image> ().sprite = this._imageLine_Quest;
			this._textEpisode.SetActive (false);
			this._textEffect.GetComponent <TextMeshProUGUI> ().color = this._viewData.EffectColor;
			this._textName.GetComponent <TextMeshProUGUI> ().text = this._viewData.Name;
			this._textName.GetComponent <TextMeshProUGUI> ().fontSize = 16;
			this._textName.GetComponent <RectTransform> ().sizeDelta = new Vector2 (250f, this._textName.GetComponent <RectTransform> ().sizeDelta.y);
			this._textDescription.GetComponent <TextMeshProUGUI> ().text = "";
			this._textEffect.GetComponent <RectTransform> ().sizeDelta = new Vector2 (270f, this._textEffect.GetComponent <RectTransform> ().sizeDelta.y);
			this._textEffect.transform.localPosition = new Vector3 (0f, -20.0f);
			this._textEpisode.GetComponent <TextMeshProUGUI> ().text = "";

			if (this._viewData.DifficultyTotal != 0)
			{
				ShowDifficulty (this._viewData.DifficultyTotal, this._viewData.DifficultyCurrent, this._viewData.Effect);
			}
			else
			{
				this._textEffect.GetComponent <TextMeshProUGUI> ().text = this._viewData.Effect;
			}
			// Set after the THAI tweak in Init, so quests always use 70 here.
			this._imageBoard.GetComponent<VerticalLayoutGroup> ().padding.top = 70;
			// Passing 300 keeps the shadow as wide as the widened board.
			StartCoroutine (this.SetSubEffect (300));
		}

		/// <summary>
		/// Same grade handling as InitMagic but without description text. SetSubEffect is started
		/// before the grade icons exist, and it runs synchronously, so its rebuild and shadow size
		/// do not include the grade panel.
		/// </summary>
		void Initdefault ()
		{
			this.gameObject.GetComponent <CanvasGroup> ().alpha = 1.0f;
			this._textName.SetActive (true);
			this._textEffect.SetActive (true);
			this._imageLine.SetActive (true);
			this._textEpisode.SetActive (false);
			this._textEffect.GetComponent <TextMeshProUGUI> ().color = this._viewData.EffectColor;
			this._textName.GetComponent <TextMeshProUGUI> ().text = this._viewData.Name;
			this._textDescription.GetComponent <TextMeshProUGUI> ().text = "";
			this._textEffect.GetComponent <TextMeshProUGUI> ().text = this._viewData.Effect;
			this._textEpisode.GetComponent <TextMeshProUGUI> ().text = "";
			StartCoroutine (this.SetSubEffect (187));

			if (this._viewData.maxGrade != 0)
			{
				this._panelGrade.SetActive (true);
				for (int i = 0; i < this._viewData.maxGrade; i++)
				{
					GameObject grade = GameObject.Instantiate (this._spriteGrade);
					if (i < this._viewData.grade)
					{
						grade.GetComponent <Image> ().color = Color.red;
						grade.GetComponent <Coffee.UIExtensions.UIShiny> ().Play (true);
					}
					else
					{
						grade.GetComponent <Image> ().color = Color.black;
					}
					grade.transform.SetParent (this._panelGrade.transform);
				}
				this._panelGrade.GetComponent <RectTransform> ().sizeDelta = new Vector2 (10f + 10.5f * this._viewData.maxGrade, this._panelGrade.GetComponent <RectTransform> ().sizeDelta.y);
			}
		}

		/// <summary>
		/// A fixed layout: it sets sizes and positions directly, with a 400 by 100 board and a
		/// shadow offset by 2.6 right and 4 down. It starts no SetSubEffect or SetCardPanel, so no
		/// rebuild or shadow resize follows. AwayTips runs first with 0.75.
		/// </summary>
		void InitDetail ()
		{
			SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips (0.75f);
			this.gameObject.GetComponent <CanvasGroup> ().alpha = 1.0f;
			this._textName.SetActive (true);
			this._textEffect.SetActive (true);
			this._imageLine.SetActive (true);
			this._textEpisode.SetActive (false);
			this._textEffect.GetComponent <TextMeshProUGUI> ().color = this._viewData.EffectColor;
			this._textName.GetComponent <TextMeshProUGUI> ().text = this._viewData.Name;
			this._textDescription.GetComponent <TextMeshProUGUI> ().text = "";
			this._textDescription.SetActive (true);
			this._textDescription.GetComponent <TextMeshProUGUI> ().text = this._viewData.Desc;
			this._textEffect.GetComponent <TextMeshProUGUI> ().text = this._viewData.Effect;
			this._textEpisode.GetComponent <TextMeshProUGUI> ().text = "";

			this._textEffect.GetComponent <TextMeshProUGUI> ().fontSizeMin = 10f;
			this._textEffect.GetComponent <TextMeshProUGUI> ().fontSizeMax = 11f;
			// Min equal to max pins the description at size 9 even with auto-sizing on.
			this._textDescription.GetComponent <TextMeshProUGUI> ().fontSizeMin = 9f;
			this._textDescription.GetComponent <TextMeshProUGUI> ().fontSizeMax = 9f;
			this._textEffect_sub.GetComponent <TextMeshProUGUI> ().fontSizeMin = 10f;
			this._textEffect_sub.GetComponent <TextMeshProUGUI> ().fontSizeMax = 11f;

			this._imageBoard.GetComponent <RectTransform> ().sizeDelta = new Vector2 (400f, 100f);
			this._imageBoard.GetComponent <RectTransform> ().localPosition = new Vector3 (0f, 32f);
			this._imageEffect_sub.GetComponent <RectTransform> ().sizeDelta = new Vector2 (400f, 30f);
			this._imageEffect_sub.GetComponent <RectTransform> ().localPosition = new Vector3 (0f, -21f);

			this._imageBoardShadow.GetComponent <RectTransform> ().sizeDelta = new Vector2 (400f, 100f);
			this._imageBoardShadow.GetComponent <Image> ().sprite = this._imageBoard_Quest;
			this._imageBoardShadow.GetComponent <RectTransform> ().localPosition = new Vector3 (2.6f, 28f);

			this._imageLine.GetComponent <RectTransform> ().sizeDelta = new Vector2 (200f, 16f);
			this._textEffect.GetComponent <RectTransform> ().sizeDelta = new Vector2 (360f, 43f);
			this._textEffect.GetComponent <RectTransform> ().localPosition = new Vector3 (0f, 19.5f);
			this._textName.GetComponent <RectTransform> ().sizeDelta = new Vector2 (360f, 18f);
			this._textDescription.GetComponent <RectTransform> ().sizeDelta = new Vector2(360f, 13f);
			// Both branches put the text parent at y 64; they differ only in the name's y, 0.5 for
			// THAI and -2.5 otherwise.
			if (SingletonMonoBehaviour<GameManager>.Ins.LANG == COMDATA.ELANG.THAI)
			{
				this._imageTextParent.GetComponent<RectTransform>().localPosition = new Vector3(0f, 64f);
				this._textName.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0.5f);
			}
			else
			{
				this._imageTextParent.GetComponent<RectTransform>().localPosition = new Vector3(0f, 64f);
				this._textName.GetComponent<RectTransform>().localPosition = new Vector3(0f, -2.5f);
			}
			// Same rule as in SetSubEffect. The sub-effect image keeps the fixed position set
			// above, because nothing repositions it later.
			if (this._viewData.Effect_sub != null && this._viewData.Effect_sub != "")
			{
				if (this._viewData.Name != SingletonMonoBehaviour<UtilityManager>.Ins.GetString (COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_UNKNOWN.ToString ()))
				{
					this._imageEffect_sub.SetActive (true);
				}
				this._textEffect_sub.SetActive (true);
				this._textEffect_sub.GetComponent <TextMeshProUGUI> ().text = this._viewData.Effect_sub;
			}
		}

		/// <summary>
		/// Only recolors the commit button's Image with the enable or disable system color; nothing
		/// else about the button changes. Awake must have run so _systemVariable is set.
		/// </summary>
		public void EnableButton (bool flg)
		{
			if (flg)
			{
				this._commitButton.GetComponent<Image>().color = this._systemVariable.SystemColor.SystemColorEnable;
			}
			else
			{
				this._commitButton.GetComponent<Image>().color = this._systemVariable.SystemColor.SystemColorDisable;
			}
		}

		/// <summary>
		/// Rebuilds the star row, sets the effect text to msg, and resizes the shadow next frame.
		/// It can be called again to replace the row. For example, total 5 and current 2 give two
		/// stars in SystemAlphaDefult and three in SystemAbilityOpend. A total of 0 or less leaves
		/// no stars.
		/// </summary>
		public void ShowDifficulty (int total, int current, string msg)
		{
			foreach (GameObject star in this._starObjDifficultys)
			{
				// Unity's == treats destroyed objects as null, so stars already destroyed with
				// their panel are skipped.
				if (star != null)
				{
					GameObject.Destroy (star);
				}
			}
			this._starObjDifficultys.Clear ();

			for (int i = 0; i < total; i++)
			{
				GameObject difficultyStarPrefab = GameObject.Instantiate (SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.Star);
				difficultyStarPrefab.transform.SetParent (this._panelDifficulty.transform);
				difficultyStarPrefab.transform.localPosition = Vector3.zero;
				if (i < current)
				{
					difficultyStarPrefab.GetComponent <Image> ().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaDefult;
				}
				else
				{
					difficultyStarPrefab.GetComponent <Image> ().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAbilityOpend;
				}
				this._starObjDifficultys.Add (difficultyStarPrefab);
			}
			this._textEffect.GetComponent <TextMeshProUGUI> ().text = msg;
			// Started last, so the one-frame wait sees the board after both the new stars and msg
			// are laid out.
			StartCoroutine (UpdateShadow ());
		}
	}
}
