/*
 * Item ids are stored as arrays because JsonUtility cannot serialize the HashSets that
 * FTUEItemManager uses in memory.
 */
namespace Moonfrost.FTUE.Data
{
	[System.Serializable]
	public class FTUEItemSaveData
	{
		public string[] ItemsSeen;
		public string[] ItemsUsed;
	}
}
