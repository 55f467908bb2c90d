/*
 * Serializable rest-cost settings class with no fields, only an empty constructor.
 */
namespace SYS
{
  /// <summary>
  /// 休憩のコスト補正
  /// </summary>
  [System.Serializable]
  public class RestCostVariable
  {
    public RestCostVariable()
    {
    }
  }
}
