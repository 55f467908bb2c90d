/*
 * Plain holders for dodge, block and guard-magic state, with small reset methods on the block and
 * guard types and a validity check on GuardMagic.
 */
namespace CHAR
{
	//-----------------------
	//回避情報クラス
	//-----------------------
	public class DodgePrm
	{
		public bool DodgeFlg;
	}

	public class BlockPrm
	{
		public int BlockValuePrev = 0;
		public int BlockValue = 0;
		public bool BlockFlg = false;
		public bool BlockValueFlg = false;
		/// <summary>
		/// BlockValuePrev is left untouched, so the previous block value survives a reset while the
		/// current value and both flags go back to zero and false.
		/// </summary>
		public void Init()
		{
			BlockValue = 0;
			BlockFlg = false;
			BlockValueFlg = false;
		}
	}

	public class GuardMagic
	{
		public MAGIC.EMAGICID ID;
		public int GuardPrm;
		public int GuardCount = 0;
		public int GuardSeq;
		public COMDATA.EGUARDEFFECTRANGE eGUARDEFFECTRANGE;

		public void initializeGuardMagic()
		{
			ID = MAGIC.EMAGICID.NONE;
			GuardCount = 0;
			GuardSeq = -1;
			eGUARDEFFECTRANGE = COMDATA.EGUARDEFFECTRANGE.NONE;
		}

		/// <summary>
		/// Reads only the guardMagic argument, not this instance or TargetSEQ. The result is true
		/// when its ID is not NONE and GuardCount is above zero.
		/// </summary>
		public bool Validation(int TargetSEQ, GuardMagic guardMagic)
		{
			if (guardMagic.ID != MAGIC.EMAGICID.NONE)
			{
				if (guardMagic.GuardCount > 0)
					return true;
			}

			return false;
		}
	}
}
