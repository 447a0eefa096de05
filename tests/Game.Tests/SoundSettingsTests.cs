using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The sound settings (0 on, 1 off, as the settings screen stores them): music turned off is muted at once, and
// sound effects turned off are not played until they are turned on again.
[Collection("Engine")]
public class SoundSettingsTests : IDisposable
{
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "sound-" + Guid.NewGuid().ToString("N"));
	readonly string m_OldResources = EngineHost.ResourcesPath;
	readonly string m_OldData = EngineHost.DataPath;
	readonly GameObject m_Scene = new GameObject("Scene");

	public SoundSettingsTests()
	{
		string views = Path.Combine(m_Dir, "Resources", "Prefabs", "Sound");
		Directory.CreateDirectory(views);
		Directory.CreateDirectory(Path.Combine(m_Dir, "Data"));
		File.WriteAllText(Path.Combine(views, "BGM.prefab"), "{\"components\": [{\"AudioSource\": {}}]}");
		File.WriteAllText(Path.Combine(views, "SE.prefab"), "{\"components\": [{\"AudioSource\": {}}, {\"OneShotSE\": {}}]}");
		EngineHost.ResourcesPath = Path.Combine(m_Dir, "Resources");
		EngineHost.DataPath = Path.Combine(m_Dir, "Data");
	}

	public void Dispose()
	{
		Object.Destroy(m_Scene);
		EngineLoop.Step();
		EngineHost.ResourcesPath = m_OldResources;
		EngineHost.DataPath = m_OldData;
		Directory.Delete(m_Dir, true);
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
