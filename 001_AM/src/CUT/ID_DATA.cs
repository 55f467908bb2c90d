namespace CUT
{
    /// <summary>
    /// Names the object a cut step acts on; which ID is read depends on OBJIDTYPE.
    /// </summary>
    [System.Serializable]
    public class ID_DATA
    {
        public EOBJIDTYPE OBJIDTYPE;
        public CHAR.ECHARAID CHARAID;
        public ENEMY.EENEMYID ENEMYID;
        public CUTOBJ.EOBJID OBJID;
        public CUTOBJ.EOBJID EN_STOBJID;
        public CUTFX.EFXID FXID;
    }
}
