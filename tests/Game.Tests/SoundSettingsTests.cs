using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The sound settings (0 on, 1 off, as the settings screen stores them): music turned off is muted at once, and
// sound effects turned off are not played until they are turned on again.
[Collection("Engine")]
public class SoundSettingsTests : EngineTest
{
	readonly GameObject m_Scene;

	public SoundSettingsTests()
	{
		m_Scene = new GameObject("Scene");
		WriteResource("Prefabs/Sound/BGM.prefab", "{\"components\": [{\"AudioSource\": {}}]}");
		WriteResource("Prefabs/Sound/SE.prefab", "{\"components\": [{\"AudioSource\": {}}, {\"OneShotSE\": {}}]}");
	}

	[Fact]
	public void MusicOffMutesTheMusicAndEffectsOffSilencesTheEffects()
	{
		PlayersStatus player = m_Scene.AddComponent<PlayersStatus>();
		SoundManager sound = m_Scene.AddComponent<SoundManager>();

		sound.Play(SoundManager.BGM.Main);
		AudioSource music = sound.getCurrentBGM().audio;
		Assert.False(music.mute);
		// what the settings screen's music-off button does
		player.SetConfigStatus_BGM(1);
		sound.BGM_Config_Controll(sound.getCurrentBGM());
		Assert.True(music.mute);

		player.SetConfigStatus_SE(1);
		Assert.False(sound.Play(SoundManager.SE.Decide));
		player.SetConfigStatus_SE(0);
		Assert.True(sound.Play(SoundManager.SE.Decide));
	}
}
