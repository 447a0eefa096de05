/*
 * Spawns the battle field model for a quest and attaches an optional weather effect. SetupModel
 * maps the quest's model type to a prefab under Models/Battle/, creates it as a child of this
 * object and replaces its material textures with the quest's textures. It then may create a dark
 * or fireworks effect, kept in _weatherEffect. The dark effect is parented to fieldModel, so
 * fieldModel must exist before CreateDarkEffect runs.
 */
using UnityEngine;

public class BattleField : EL_Singleton<BattleField>{
	private GameObject fieldModel;
	private GameObject fieldBg;
	private int 	modelType          	= 0;

	// 天候エフェクト用の変数
	private GameObject _weatherEffect;

	protected override void Initialize(){
	}

	public void SetupModel(QuestData _data)
	{
		modelType 		=	_data.b_modelType;

		string _path = "Models/Battle/";
		// A model type with no case leaves the path as the bare folder, with no file name
		// appended.
		switch((QuestData.FIELD_MODEL)modelType)
		{
		case QuestData.FIELD_MODEL.DUNGEON:			// 凡用？
			_path +="BTL00_danjon";
			break;
		case QuestData.FIELD_MODEL.HIGHWAY:			// 街道
			_path +="BTL01_kaidou";
			break;
		case QuestData.FIELD_MODEL.GRASS:				// 草原
			_path +="BTL05_sougen";
			break;
		case QuestData.FIELD_MODEL.DESERT:			// 砂漠
			_path +="BTL02_sabaku";
			break;
		case QuestData.FIELD_MODEL.NIGHT_DESERT:		// 夜砂漠
			_path +="BTL02_sabaku_N";
			break;
		case QuestData.FIELD_MODEL.FOREST:			// 森
			_path +="BTL03_sinrin";
			break;
		case QuestData.FIELD_MODEL.ICE:				// 氷河
			_path +="BTL04_hyouga";
			break;
		case QuestData.FIELD_MODEL.WATERSIDE:			// 水辺
			_path +="BTL06_waterside";
			break;
		case QuestData.FIELD_MODEL.STAIR:				// 塔
			_path +="BTL07_tower";
			break;
		case QuestData.FIELD_MODEL.NIGHT_STAIR:		// 塔（夜）
			_path +="BTL07_tower_N";
			break;
		case QuestData.FIELD_MODEL.RUINS:				// 遺跡
			_path +="BTL08_iseki";
			break;
		case QuestData.FIELD_MODEL.CITY:				// シティ
			_path +="BTL09_sigai";
			break;
		case QuestData.FIELD_MODEL.FOREST_XMAS:		// 森（クリスマス）
			_path +="BTL03_sinrin_Xmas";
			break;
		case QuestData.FIELD_MODEL.SANGOKU:			// 三国
			_path +="BTL10_sangoku";
			break;
		case QuestData.FIELD_MODEL.WORLD_ZERO:		// ワールドゼロ
			_path +="BTL11_Zero";
			break;	
		case QuestData.FIELD_MODEL.TOWER_THUNDER:		// 新・塔
			_path +="BTL07_02_DG_tower";
			break;
		case QuestData.FIELD_MODEL.SHRINE:			// 神社
			_path += "BTL08_02_shougatu";
			break;
		case QuestData.FIELD_MODEL.TOWER_THUNDER_ROOF:		// 新・塔 屋上
			_path +="BTL07_02_DG_tower_roof";
			break;
		case QuestData.FIELD_MODEL.BASEBALL_DOME:		// ドーム
			_path +="BTL12_baseball";
			break;
		case QuestData.FIELD_MODEL.BASEBALL_DOME_NIGHT:		// ドーム（夜）
			_path +="BTL12_baseball_N";
			break;
		case QuestData.FIELD_MODEL.STREET:		// ストリート
			_path +="BTL13_rorentio_sigai_D";
			break;
		case QuestData.FIELD_MODEL.STREET_FLAMES:		// ストリート（炎上Ver.）
			_path +="BTL13_02_rorentio_sigai_D";
			break;
		case QuestData.FIELD_MODEL.FOREST_RUINS:		// 遺跡（森）
			_path += "BTL14_forest_iseki_D";
			break;
		case QuestData.FIELD_MODEL.CHURCH:		// 教会
			_path += "BTL15_church";
			break;
		case QuestData.FIELD_MODEL.CHURCH_FLAMES:		// 教会（炎上）
			_path +="BTL15_02_church";
			break;
		case QuestData.FIELD_MODEL.BEACH:		// ビーチ
			_path +="BTL17_beach";
			break;
		case QuestData.FIELD_MODEL.RYOKAN:		// 廃墟旅館
			_path +="BTL18_ryokan";
			break;
		case QuestData.FIELD_MODEL.CIRCUS:		// サーカス
			_path +="BTL1000_circus";
			break;
	}
		// The model is parented to this object, so it follows this object's transform.
		fieldModel = (GameObject)Instantiate(Resources.Load(_path));
		fieldModel.transform.parent = transform;
		
		// マテリアルを全てデータから指定した画像に置き換える
		if(fieldModel.renderer!=null)
		{
			// Textures are matched to materials by index. bTexture2dList needs at least as many
			// entries as the renderer has materials. Each assigned texture gets anisotropic level
			// 3.
			for(int i=0;i<fieldModel.renderer.materials.Length;i++)
			{
				fieldModel.renderer.materials[i].mainTexture = _data.bTexture2dList[i];
				fieldModel.renderer.materials[i].mainTexture.anisoLevel = 3;
			}
    	}
		
		// Only the Dark and Fireworks cases create an effect. Every other weather value leaves
		// _weatherEffect untouched.
		switch(_data.b_Weather)
		{
		case QuestData.Weather.None:
			break;
		case QuestData.Weather.Fine:
			break;
		case QuestData.Weather.Cloudy:
			break;
		case QuestData.Weather.Rain:
			break;
		case QuestData.Weather.Thunder:
			break;
		case QuestData.Weather.Snow:
			break;
		case QuestData.Weather.Dark:
			// Dark weather makes its effect only when the quest manager's state is 5.
			if(QuestManager.GetInstance().state==5){ //gd専用に
				CreateDarkEffect();	
			}
			
			break;
		case QuestData.Weather.Fireworks:
			CreateFireworks();
			break;
		default:
			break;
		} 		
		
		// At quest state 17 the dark effect is added whatever the weather. The null check skips it
		// when Fireworks has already set an effect, so at most one effect is stored.
		if(_weatherEffect==null && QuestManager.GetInstance().state==17){
				CreateDarkEffect();
		}
		
	}

	void CreateDarkEffect(){
		_weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/DarkBattle"));
		// Parented to the field model with a fixed local offset, so the effect moves with the
		// model.
		_weatherEffect.transform.parent = fieldModel.transform;
		_weatherEffect.transform.localPosition = new Vector3(0f, 0.2f, 6.3f);
	}

	void CreateFireworks(){
			_weatherEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Weather/FireworksBattle"));
			// Fireworks hang from this object, not from the model, and their transform goes
			// through Utils.InitTransform.
			_weatherEffect.transform.parent = transform;
			Utils.InitTransform(_weatherEffect.transform);
	}

	void Update()
	{	
	}

	/// <summary>
	/// Destroys any stored weather effect and clears the reference.
	/// </summary>
	void OnDestory(){
		if(_weatherEffect != null){
			Object.Destroy(_weatherEffect);
			_weatherEffect = null;
		}
	}
	
}
