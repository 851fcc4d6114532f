/*
 * Lays out the in-game top UI around the banner ad and then places the wave-end coin particle to
 * match the coin sprite on screen. If the player does not have no-banner, the top, coin, HP, field
 * item and instant item panels all move down 100 units to make room for the ad. Otherwise the
 * banner is hidden and the translucent top back is turned off. The particle placement runs in both
 * cases, after any panel moves.
 */
using UnityEngine;

public class IngameUIPosManager : SingletonMonoBehaviour<IngameUIPosManager>
{
    protected override void Awake()
    {
        base.Awake();
    }

    public void Init()
    {
        //광고가있다면 그만큼 내림
        Vector3 backTrPos = IngameUIManager.Instance._topBackPanel.transform.localPosition;
        Vector3 topTrPos = IngameUIManager.Instance._topPanel.transform.localPosition;
        Vector3 coinTrPos = IngameUIManager.Instance._coinPanel.transform.localPosition;
        Vector3 hpTrPos = IngameUIManager.Instance._hpGuagePanel.transform.localPosition;
        Vector3 itemTrPos = IngameUIManager.Instance._fieldItemPanel.transform.localPosition;
        Vector3 instanttPos = IngameUIManager.Instance._instantItemPanel.transform.localPosition;
        if (!GameManager.Instance._playData._isNoBanner)
        {
            backTrPos.y -= 100;
            topTrPos.y -= 100;
            coinTrPos.y -= 100;

            hpTrPos.y -= 100;
            itemTrPos.y -= 100;
            instanttPos.y -= 100;

            IngameUIManager.Instance._topBackPanel.transform.localPosition = backTrPos;
            IngameUIManager.Instance._topPanel.transform.localPosition = topTrPos;
            IngameUIManager.Instance._coinPanel.transform.localPosition = coinTrPos;
            // Runs after the coin panel has moved, so the wave-end coin sprite snaps to the coin
            // sprite's new world position.
            IngameUIManager.Instance._waveEndCoinSprite.transform.position = IngameUIManager.Instance._coinSprite.transform.position;

            IngameUIManager.Instance._hpGuagePanel.transform.localPosition = hpTrPos;

            IngameUIManager.Instance._topbackLeft.enabled = false;
            IngameUIManager.Instance._topbackRight.enabled = false;

            IngameUIManager.Instance._fieldItemPanel.transform.localPosition = itemTrPos;
            IngameUIManager.Instance._instantItemPanel.transform.localPosition = instanttPos;
        }
        else
        {
            SingletonMonoBehaviour<AdmobManager>.Instance.SetBanner(false);
            IngameUIManager.Instance._topbackAlphaBack.enabled = false;
        }

        // Maps the coin sprite from UI camera space to viewport and then into the particle
        // camera's world, so the particle sits over the sprite on screen; z is set to 0 to keep it
        // on the particle plane.
        Vector3 particlePos = IngameUIManager.Instance._uiCamera.WorldToViewportPoint(
                                                                     IngameUIManager.Instance._waveEndCoinSprite.transform.position);
        particlePos = StageManager.Instance._particleCamera.ViewportToWorldPoint(particlePos);
        particlePos.z = 0;
        IngameUIManager.Instance._waveEndCoinParticle.transform.position = particlePos;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
