/// <summary>
/// One row of the result score: title, count, unit and points. totalflg marks the total row.
/// </summary>
public class ResultTextManager_In
{
    public string str_PointTitleName;
    public string str_Num;
    public string str_Unit;
    public string str_TotalPoint;
    public bool totalflg;
}
