/*
 * Shows the summon sprite for a magic, with its shadow and a particle effect, staggered in time by
 * an index. Init replaces the magic ID when a listed element is given. It then looks up that ID's
 * sprite and vertical offset in the inspector list, places the summon and shadow and sets their
 * sorting order. Finally it starts the PlaySummon coroutine. PlaySummon waits according to the
 * index, plays the effect and reveals the summon and shadow 0.2 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonManager : MonoBehaviour
{
    /// <summary>
    /// Inspector entry that pairs a magic ID with the sprite to show and a Y offset added to the
    /// summon's local position.
    /// </summary>
    [System.Serializable]
    private class MagicSummonSprite
    {
        [SerializeField]
        public MAGIC.EMAGICID MAGICID;

        [SerializeField]
        public Sprite SUMMON;

        [SerializeField]
        public float AdjustY;
    }

    [SerializeField]
    private GameObject
        objSummon;

    [SerializeField]
    private GameObject
        objShadow;

    [SerializeField]
    private GameObject
        objFx;

    [SerializeField]
    List<MagicSummonSprite>
        magicSummonSprites;

    /// <summary>
    /// i sets the start delay in steps of 0.2 seconds. order is the summon's sorting order, and the
    /// shadow is drawn one below it.
    /// </summary>
    public void Init(
        MAGIC.EMAGICID eMAGICID,
        int i,
        int order,
        COMDATA.EELEMENT eELEMENT = COMDATA.EELEMENT.NONE
        )
    {
        // 属性に応じて魔法IDを差し替え

        #region 属性対応
        switch (eELEMENT)
        {
            // A matching element overrides the passed magic ID. NONE and any other element leave
            // eMAGICID as given.
            case COMDATA.EELEMENT.MAGE_LEVY:
                eMAGICID = MAGIC.EMAGICID.MG_GJ_LEVI_SILENT;
                break;
            case COMDATA.EELEMENT.MAGE_GRAY:
                eMAGICID = MAGIC.EMAGICID.MG_JV_FREEZ;
                break;
            case COMDATA.EELEMENT.MAGE_FRIED:
                eMAGICID = MAGIC.EMAGICID.MG_LX_FREED_METSU;
                break;
            case COMDATA.EELEMENT.MAGE_BICKSLOW:
                eMAGICID = MAGIC.EMAGICID.MG_LX_BIG_FIGUAR_EYES;
                break;
            case COMDATA.EELEMENT.MAGE_EVERGREEN:
                eMAGICID = MAGIC.EMAGICID.MG_LX_EVA_STONE_EYES;
                break;
            case COMDATA.EELEMENT.MAGE_ELFMAN:
                eMAGICID = MAGIC.EMAGICID.MG_MJ_ELF_ARM_RIN;
                break;
            case COMDATA.EELEMENT.MAGE_LISANNA:
                eMAGICID = MAGIC.EMAGICID.MG_MJ_LIS_BIRD;
                break;
            case COMDATA.EELEMENT.MAGE_CANA:
                eMAGICID = MAGIC.EMAGICID.MG_GI_CANA_BAKU;
                break;
        }

        #endregion

        // List.Find returns null when no entry has this ID, so every ID that can reach this point,
        // including the element overrides above, needs an entry in magicSummonSprites.
        MagicSummonSprite magicSummonSprite = magicSummonSprites
            .Find(m => m.MAGICID == eMAGICID);

        objSummon.GetComponent<SpriteRenderer>().sprite = magicSummonSprite.SUMMON;

        // The offset is added to the current local Y, so each call shifts the summon again: y 10
        // with AdjustY 5 gives 15, and a second Init gives 20. The two-argument Vector3 sets z to
        // 0.
        objSummon.transform.localPosition = new Vector3(
            objSummon.transform.localPosition.x,
            objSummon.transform.localPosition.y + magicSummonSprite.AdjustY
            );

        // Each listed ID puts the shadow at local (5, -30, 0). Any ID not listed leaves the shadow
        // where it already is.
        switch (eMAGICID)
        {
            case MAGIC.EMAGICID.MG_Whitemoon:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_GJ_LEVI_SILENT:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_GJ_PUNCER:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_JV_FREEZ:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_JV_HYDROSCREW:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_JV_MAGILTYWATER:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_MJ_ELF_ARM_RIN:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_MJ_LIS_BIRD:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_LX_FREED_METSU:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_LX_BIG_FIGUAR_EYES:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_LX_EVA_STONE_EYES:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_LX_MAC_FAIRYRAW:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
            case MAGIC.EMAGICID.MG_GI_CANA_BAKU:
                objShadow.transform.localPosition = new Vector3(
                     5,
                     -30
                     );
                break;
        }
        // Example: order 10 gives the summon 10 and the shadow 9, so the shadow renders behind the
        // summon.
        objSummon.GetComponent<SpriteRenderer>().sortingOrder = order;
        objShadow.GetComponent<SpriteRenderer>().sortingOrder = order - 1;
        StartCoroutine(PlaySummon(i));
    }

    /// <summary>
    /// With i = 3, the effect starts after 0.6 seconds and the summon and shadow appear at 0.8
    /// seconds. With i = 0, the first wait has zero length.
    /// </summary>
    IEnumerator PlaySummon(int i)
    {
        float time = 0.2f * i;
        yield return new WaitForSeconds(time);
        objFx.SetActive(true);
        objFx.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.2f);
        objSummon.SetActive(true);
        objShadow.SetActive(true);
        // The renderer is enabled as well as the object, so the shadow shows even if its
        // SpriteRenderer was disabled.
        objShadow.GetComponent<SpriteRenderer>().enabled = true;
    }
}
