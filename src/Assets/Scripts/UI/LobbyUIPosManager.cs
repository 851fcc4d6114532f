/*
 * Re-lays out the lobby when banner ads are off and sets the banner's visibility in both cases.
 * For no-banner players it sets fixed anchor offsets on the ad area, the top info row, the toggle,
 * free coin, deck and special panels. It also moves the shop, deck and tier scroll transforms and
 * sets new heights on the shop and deck clip regions. It then hides the banner. Every other player
 * keeps the scene layout and gets the banner shown.
 */
using UnityEngine;

public class LobbyUIPosManager : SingletonMonoBehaviour<LobbyUIPosManager>
{
    public UIWidget _ad;

    //top info
    public UIWidget _coin;
    public UIWidget _heart;
    public UIWidget _meat;

    public UIWidget _toggle;

    public UIWidget _freecoin;

    //shop
    public Transform _shopObj;
    public UIPanel _shopScrollPanel;

    public Transform _deckPopup;
    public Transform _deckScrollTr;
    public UIPanel _deckScrollPanel;
    public UISprite _deckRibbon;
    public UISprite _deckSelectBack;
    public UISprite _deckSubTitle;

    public Transform _tierScroll;
    public UISprite _specialBack;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance._playData._isNoBanner)
        {
            // Positions and clip regions are value types, so they are copied, edited and written
            // back below.
            Vector3 shopObjPos = _shopObj.localPosition;
            Vector4 shopScrollPanelWidth = _shopScrollPanel.baseClipRegion;

            Vector3 deckPopupPos = _deckPopup.localPosition;
            Vector3 deckScrollPos = _deckScrollTr.localPosition;
            Vector4 deckScrollWidth = _deckScrollPanel.baseClipRegion;

            Vector3 tierScrollPos = _tierScroll.localPosition;

            // Each anchored widget gets new absolute offsets and then ResetAnchors, which applies
            // them.
            _ad.topAnchor.absolute = 100;
            _ad.bottomAnchor.absolute = 0;
            _ad.ResetAnchors();

            _coin.topAnchor.absolute = -18;
            // Bottom is written as top minus 50, which keeps the coin row 50 units tall; meat and
            // heart follow the same pattern.
            _coin.bottomAnchor.absolute = -18 - 50;
            _coin.ResetAnchors();
            _meat.topAnchor.absolute = -18;
            _meat.bottomAnchor.absolute = -18 - 50;
            _meat.ResetAnchors();
            _heart.topAnchor.absolute = -17;
            _heart.bottomAnchor.absolute = -17 - 50;
            _heart.ResetAnchors();

            _toggle.topAnchor.absolute = -128;
            _toggle.bottomAnchor.absolute = -128 + 540;
            _toggle.ResetAnchors();

            _freecoin.topAnchor.absolute = -121;
            _freecoin.bottomAnchor.absolute = -121 - 94;
            _freecoin.ResetAnchors();

            shopObjPos.y = 61f;
            // In an NGUI clip region, w is the height, so only the visible height of the shop
            // scroll changes.
            shopScrollPanelWidth.w = 1040;

            _shopObj.transform.localPosition = shopObjPos;
            _shopScrollPanel.baseClipRegion = shopScrollPanelWidth;

            deckPopupPos.y = 100;
            deckScrollPos.y = -52f;
            deckScrollWidth.w = 460;

            _deckPopup.localPosition = deckPopupPos;
            _deckScrollTr.localPosition = deckScrollPos;
            _deckScrollPanel.baseClipRegion = deckScrollWidth;

            _deckRibbon.topAnchor.absolute = -89;
            // Derived from the top offset: -89 - 66 = -155, keeping the ribbon 66 units tall.
            _deckRibbon.bottomAnchor.absolute = _deckRibbon.topAnchor.absolute - 66;
            _deckRibbon.ResetAnchors();

            _deckSelectBack.topAnchor.absolute = -132;
            _deckSelectBack.bottomAnchor.absolute = -132 + 160;
            _deckSelectBack.ResetAnchors();

            _deckSubTitle.topAnchor.absolute = 20;
            _deckSubTitle.bottomAnchor.absolute = -30;
            _deckSubTitle.ResetAnchors();

            // Runs after the deck scroll transform and clip region have changed, so the list view
            // starts from the new layout.
            SingletonMonoBehaviour<UIDeck>.Instance._listView.Init();

            _specialBack.topAnchor.absolute = -143;
            _specialBack.bottomAnchor.absolute = -143 + 350;
            _specialBack.ResetAnchors();

            tierScrollPos.y = -116;
            _tierScroll.localPosition = tierScrollPos;

            SingletonMonoBehaviour<AdmobManager>.Instance.SetBanner(false);
        }
        else
            SingletonMonoBehaviour<AdmobManager>.Instance.SetBanner(true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
