/*
 * Fills a skipped-skill icon from a SkipSkillIconViewdata by setting its sprite and showing an SP
 * cost badge only for a non-zero cost.
 */
using DamageNumbersPro;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkipSkillIconManager : MonoBehaviour
{
   /// <summary>
   /// アイコン
   /// </summary>
   [SerializeField] private GameObject iconimage;
   
   /// <summary>
   /// SPコスト
   /// </summary>
   [SerializeField] private GameObject costicon;
   
   /// <summary>
   /// プレハブのテキスト
   /// </summary>
   [SerializeField] private TextMeshProUGUI _textCost;


   public void Init(SkipSkillIconViewdata skipSkillIconViewdata)
   {
      iconimage.GetComponent<Image>().sprite = skipSkillIconViewdata.sprite;
      if (skipSkillIconViewdata.cost != 0)
      {
         costicon.SetActive(true);
         // The cost is shown with a leading minus: 5 gives "-5", and a negative cost of -5 gives
         // "--5".
         _textCost.text = "-" + skipSkillIconViewdata.cost.ToString();
      }
      else
         costicon.SetActive(false);
   }

   #region 共通
   
   /// <summary>
   /// A plain data holder that Init reads once; the component keeps no reference to it afterward.
   /// </summary>
   public class SkipSkillIconViewdata
   {
      public Sprite sprite;
      public int cost;
   }
   
   #endregion
   
}
