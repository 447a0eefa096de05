/*
 * Shows a "System" window with garbage-collector statistics, plus buttons that dump the scene
 * hierarchy to a file and log each loaded texture's memory size. The statistics are recomputed on
 * each window draw from GC.CollectionCount and GC.GetTotalMemory, and sizes are shown in millions
 * of bytes.
 */
using UnityEngine;

/// <summary>
/// debug menu system
/// </summary>
[ExecuteInEditMode]
public class DebugMenuSystem : DebugMenuBase {
	private int allocRate = 0;

	private int lastAllocMemory = 0;
	/// <summary>
	/// Set far in the past so the first draw samples at once. That first rate equals the whole
	/// heap, since lastAllocMemory starts at 0.
	/// </summary>
	private float lastAllocSet = -9999;

	private int allocMem = 0;
	private int collectAlloc = 0;
	private float lastCollect = 0;
	private float lastCollectNum = 0;
	private float delta = 0;
	private float lastDeltaTime = 0;

	private int peakAlloc = 0;

	/// <summary>
	/// debugmanu system construct.
	/// </summary>
	public DebugMenuSystem()
	{
		window_title = "System";
		windowRect = new Rect(20, 20, 240, 50);
		id = 3;
	}

	/// <summary>
	/// windows function.
	/// </summary>
	/// <param name="windowID">Window I.</param>
	protected override void WindowFunction(int windowID)
	{
		// トグルボタン
		DebugManager.GetInstance().isMemoryPrint = GUILayout.Toggle(DebugManager.GetInstance().isMemoryPrint,"Memory Disp");

		int collectNum = System.GC.CollectionCount(0);

		if (lastCollectNum != collectNum) {
			lastCollectNum = collectNum;
			// A rise in the generation-0 count marks a collection. delta becomes the seconds since
			// the previous one, and collectAlloc keeps the heap size read on the prior draw,
			// before the drop.
			delta = Time.realtimeSinceStartup-lastCollect;
			lastCollect = Time.realtimeSinceStartup;
			lastDeltaTime = Time.deltaTime;
			collectAlloc = allocMem;
		}
		
		allocMem = (int)System.GC.GetTotalMemory(false);
		peakAlloc = allocMem > peakAlloc ? allocMem : peakAlloc;
		
		// Sampled at most every 0.3 seconds. A negative difference, as after a collection, leaves
		// the previous rate in place.
		if (Time.realtimeSinceStartup-lastAllocSet > 0.3f) {
			int diff = allocMem-lastAllocMemory;
			lastAllocMemory = allocMem;
			lastAllocSet = Time.realtimeSinceStartup;
			
			if (diff >= 0) {
				allocRate = diff;
			}
		}
		
		GUILayout.Label ("Currently allocated\t\t\t"+(allocMem/1000000.0f).ToString ("0")+"mb");
		GUILayout.Label ("Peak allocated\t\t\t\t"+(peakAlloc/1000000.0f).ToString ("0")+"mb "+"(last\tcollect "+(collectAlloc/1000000.0f).ToString ("0")+" mb)");
		GUILayout.Label ("Allocation rate\t\t\t\t"+(allocRate/1000000.0f).ToString ("0.0")+"mb");
		
		GUILayout.Label ("Collection frequency\t\t"+delta.ToString ("0.00")+"s");
		
		GUILayout.Label ("Last collect delta\t\t\t"+lastDeltaTime.ToString ("0.000")+"s ("+(1.0f/lastDeltaTime).ToString ("0.0")+" fps)");
		
		
		GUILayout.Label ((1.0f/Time.deltaTime).ToString ("0.0")+" fps");

		if(GUILayout.Button("Dump Scene"))
		{	// シーンをダンプ
			SceneDumper.DumpScene("scene.txt");
		}

		if(GUILayout.Button("Dump Textures"))
		{	// テクスチャ
			Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
			
			foreach (Texture t in textures)
			{
				Debug.Log("Texture object " + t.name + " using: " + UnityEngine.Profiler.GetRuntimeMemorySize(t) + "Bytes");
			}
		}

		// 親(クラス)のオーバーライドウィンドウを通る
		base.WindowFunction (windowID);
	}

	}
