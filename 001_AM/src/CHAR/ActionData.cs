/*
 * Per-character flags for a single battle action. WaveStartInit clears all of them;
 * ActionStartInit clears all but one, so that flag lasts across the actions of a wave.
 */
namespace CHAR
{
	public class ActionData
	{
		public bool BlockFlg;
		public bool BlockBreakFlg;
		public bool CombChainFlg;
		public bool BattleStartFlg;
		public bool DodgeFlg;
		public bool CriticalFlg;
		public bool PoisonFlg;
		public bool SummonFlg;
		public bool ExActionFlg;

		public void WaveStartInit()
		{
			BlockFlg = false;
			BlockBreakFlg = false;
			CombChainFlg = false;
			BattleStartFlg = false;
			DodgeFlg = false;
			CriticalFlg = false;
			PoisonFlg = false;
			SummonFlg = false;
			ExActionFlg = false;
		}
		/// <summary>
		/// Same reset as WaveStartInit except BattleStartFlg, which keeps its value from wave start
		/// until the next WaveStartInit.
		/// </summary>
		public void ActionStartInit()
		{
			BlockFlg = false;
			BlockBreakFlg = false;
			CombChainFlg = false;
			DodgeFlg = false;
			CriticalFlg = false;
			PoisonFlg = false;
			SummonFlg = false;
			ExActionFlg = false;
		}
	}
}
