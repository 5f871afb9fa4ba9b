/*
 * Holds release-type, touch-control and guide-skip settings as a ScriptableObject asset.
 */
using UnityEngine;

//发布类型
public enum GameType
{
	Normal=0,	//正常版本
	Part,		//部分删除
	All			//全部删除
}

[System.Serializable]
public class GameConfig : ScriptableObject
{
	[EnumLabel("发布类型")]public GameType gameType;
	[Header("可以手机操作")] public bool touchable;
	[Header ("是否跳过引导")] public bool skipguide;
}
