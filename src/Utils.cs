/*
 * Static helpers shared across the game: playing, stopping and seeking the Animation,
 * exSpriteAnimation and ParticleSystem components under an object; building asset paths, a query
 * string and mailto links; destroying textures and objects while clearing the caller's reference;
 * converting attribute flags, rarity codes and colors; and computing damage. The only state is the
 * truncation length used by CommentToShort, so the methods can be called in any order. The attack
 * damage methods follow a similar pipeline: a base value, a percentage bonus, a multiplier from
 * Consts.AISHOU, a random factor, a flat bonus and a floor of 1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class Utils
{
    /// <summary>
    /// Number of characters CommentToShort keeps before appending "...".
    /// </summary>
    static int SHORT_COMMENT_SIZE = 20;
    
    /// <summary>
    /// Covers obj and its active descendants, because GetComponentsInChildren skips inactive
    /// objects by default. A component is skipped when its GameObject name exactly matches an entry
    /// in ignore_object_name_array; null skips nothing.
    /// </summary>
    public static void AnimationPlayAll(GameObject obj,bool is_play,string[] ignore_object_name_array = null)
    {
        Animation[] _animation_array = obj.transform.GetComponentsInChildren<Animation>();
        foreach (Animation animation in _animation_array) {
            if (checkIgnoreObject(animation.name,ignore_object_name_array)) {
                continue;
            }
            if (is_play) {
                animation.Play();
            }
            else {
                animation.Stop();
            }
        }
    
        exSpriteAnimation[] _exSpriteAnimation_array = obj.transform.GetComponentsInChildren<exSpriteAnimation>();
        foreach (exSpriteAnimation exSpriteAnimation in _exSpriteAnimation_array) {
            if (checkIgnoreObject(exSpriteAnimation.name,ignore_object_name_array)) {
                continue;
            }
            if (is_play) {
                exSpriteAnimation.PlayDefault();
            }
            else {
                exSpriteAnimation.Stop();
            }
        }
        
        ParticleSystem[] _particleSystem_array = obj.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleSystem in _particleSystem_array) {
            if (checkIgnoreObject(particleSystem.name,ignore_object_name_array)) {
                continue;
            }
            if (is_play) {
                particleSystem.Play();
            }
            else {
                particleSystem.Stop();
            }
        }
    }
    
    /// <summary>
    /// Leaves every matched animation at seekTime and playing, but the order differs by kind.
    /// Animation states get their time before Play. The sprite animation is started first, and the
    /// time is then written to whatever GetCurrentAnimation returns, with null skipped. The
    /// particle time is set before Play.
    /// </summary>
    public static void AnimationSeekAll(GameObject obj,float seekTime,string[] ignore_object_name_array = null)
    {
        Animation[] _animation_array = obj.transform.GetComponentsInChildren<Animation>();
        foreach (Animation animation in _animation_array) {
            if (checkIgnoreObject(animation.name,ignore_object_name_array)) {
                continue;
            }
            // Enumerating an Animation yields one AnimationState per clip, so every clip gets the
            // new time, not just the default one.
            foreach (AnimationState state in animation) {
                state.time = seekTime;
            }
            animation.Play();
        }
        
        exSpriteAnimation[] _exSpriteAnimation_array = obj.transform.GetComponentsInChildren<exSpriteAnimation>();
        foreach (exSpriteAnimation exSpriteAnimation in _exSpriteAnimation_array) {
            if (checkIgnoreObject(exSpriteAnimation.name,ignore_object_name_array)) {
                continue;
            }
            exSpriteAnimation.PlayDefault();
            exSpriteAnimState animation = exSpriteAnimation.GetCurrentAnimation();
            if (animation != null) {
                animation.time = seekTime;
            }
        }
        
        ParticleSystem[] _particleSystem_array = obj.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleSystem in _particleSystem_array) {
            if (checkIgnoreObject(particleSystem.name,ignore_object_name_array)) {
                continue;
            }
            particleSystem.time = seekTime;
            particleSystem.Play();
        }
    }
    
    /// <summary>
    /// Uses ordinal, case-sensitive equality; a null list ignores nothing.
    /// </summary>
    private static bool checkIgnoreObject(string object_name,string[] ignore_object_name_array) {
        if (ignore_object_name_array == null) {
            return false;
        }
        foreach (string _ignore_object_name in ignore_object_name_array) {
            if (object_name == _ignore_object_name) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// These path helpers only concatenate a fixed folder, the name and ".png"; the name is neither
    /// checked nor escaped.
    /// </summary>
    public static string GetNpcPath(string npcImg)
    {
        return "npc/" + npcImg + ".png";
    }

    public static string GetCardIconPath(string cardImg)
    {
        return "card/small/" + cardImg + ".png";
    }
    
    public static string GetBigCardImagePath(string img)
    {
        return "card/middle/" + img + ".png";
    }
    
    public static string GetBigCharaImagePath(string img)
    {
        return "card/big/" + img + ".png";
    }
    
    /// <summary>
    /// Nulls each slot and then the caller's variable through ref, so a second call with the same
    /// variable does nothing. Unity defers the actual destruction until after the current Update
    /// loop.
    /// </summary>
    public static void DestroyTexture(ref Texture2D[] _texture_array)
    {
        for (int i = 0; _texture_array != null && i < _texture_array.Length; i++) {
            UnityEngine.Object.Destroy(_texture_array[i]);
            _texture_array[i] = null;
        }
        _texture_array = null;
    }
    
    public static void DestroyTexture(ref Texture2D _texture)
    {
        UnityEngine.Object.Destroy(_texture);
        _texture = null;
    }

    /// <summary>
    /// Clear empties the shared list object, so any other holder of it also sees it empty; the ref
    /// assignment drops only the caller's variable.
    /// </summary>
    public static void DestroyTexture(ref List<Texture2D> _texture_list)
    {
        if (_texture_list == null) {
            return;
        }
        
        foreach (Texture2D texture in _texture_list) {
            UnityEngine.Object.Destroy(texture);
        }
        _texture_list.Clear();
        _texture_list = null;
    }

    /// <summary>
    /// Appends osType, ver (the native version name) and i (the user id as UTF-8 bytes,
    /// Base64-encoded). The separator depends on an existing query: "a/b" gets "?osType=...", while
    /// "a/b?x=1" gets "&amp;osType=...".
    /// </summary>
    public static string AddOSTypeAndVersionToURL(string url)
    {
        byte[] bytes;
        bytes = System.Text.Encoding.UTF8.GetBytes(AbstractNetworkAction.userId.ToString());

        string param = Convert.ToBase64String(bytes);
        
        string osType = "";
        osType = "android";
        
        if (url.Contains("?")) {
            url += "&" + "osType=" + osType + "&ver=" + NetworkNative.getNativeVersionName() + "&i=" + param;
        }
        else {
            url += "?" + "osType=" + osType + "&ver=" + NetworkNative.getNativeVersionName() + "&i=" + param;
        }
        return url;
    }
    /// <summary>
    /// Swaps only when OK is left of No, so afterwards OK is never on the left, and a second call
    /// does not swap the buttons back.
    /// </summary>
    public static void SwitchYesNoButtonPosition(GameObject okButton, GameObject noButton)
    {
        Vector3 okPosition = okButton.transform.position;
        Vector3 noPosition = noButton.transform.position;
        if (okPosition.x < noPosition.x) {
            okButton.transform.position = noPosition;
            noButton.transform.position = okPosition;
        }
    }

    public static void OpenMailerLoginPasswordForget(string nickname, string level, string mail, string secretAnswer)
    {
        string to = GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_ADDRESS");
        string subject = System.Uri.EscapeDataString(GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_SUBJECT"));
        string body = string.Format(GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_BODY"), System.Uri.EscapeDataString(nickname +" , Lv"+level), System.Uri.EscapeDataString(mail), System.Uri.EscapeDataString(secretAnswer), System.Uri.EscapeDataString(NetworkNative.getDefaultUserAgent()));
        string footMsg = GameString.GetString("SYS_APP_VERSION") + NetworkNative.getNativeVersionName();
        // The subject and the fields are URL-encoded, so characters such as '&' or '#' in them keep
        // the mailto link whole.
        Application.OpenURL("mailto:" + to + "?subject="+subject+"&body="  + "%0D%0A%0D%0A" + body+ "%0D%0A" + footMsg);
    }
    
    /// <summary>
    /// Uses the same mailto layout as the method above, but with the Google subject and body. Here
    /// the body takes only the name-and-level field and the user agent. %0D%0A is an encoded CRLF,
    /// so the body opens with two empty lines and the version footer sits on its own line.
    /// </summary>
    public static void OpenMailerLoginPasswordForgetGoogleAccount(string nickname, string level)
    {
        string to = GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_ADDRESS");
        string subject = System.Uri.EscapeDataString(GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_SUBJECT_GOOGLE"));
        string body = string.Format(GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_BODY_GOOGLE"), System.Uri.EscapeDataString(nickname +" , Lv"+level) , System.Uri.EscapeDataString(NetworkNative.getDefaultUserAgent()) );
        string footMsg = GameString.GetString("SYS_APP_VERSION") + NetworkNative.getNativeVersionName();
        Application.OpenURL("mailto:" + to + "?subject="+subject+"&body="  + "%0D%0A%0D%0A" + body+ "%0D%0A" + footMsg);
    }
    
    /// <summary>
    /// 子供全てのオブジェクトのアクティブ状態を切り替える便利な関数
    /// </summary>
    public static void DeactivateChildren(GameObject g ,bool a){
        // Despite the name, this sets g itself and every descendant at any depth, so passing true
        // activates the whole subtree.
        g.SetActive(a);
        
        foreach(Transform child in g.transform){
            DeactivateChildren(child.gameObject, a);
        }
    }
    
    /// <summary>
    /// HSV->RGB
    /// </summary>
    /// <param name="h">H 0 - 360</param>
    /// <param name="s">S 0 - 1</param>
    /// <param name="v">V 0 - 1</param>
    public static Color GetRGBbyHSV(float h, float s, float v)
    {
        // With zero saturation every channel equals v.
        if (s == 0)
            return new Color(v, v, v);
        // One wrap brings [-360, 0) into range. Below -360, h stays negative, hi becomes negative,
        // and the switch falls through to Color.white.
        if (h < 0) h += 360;

        // hi is the 60-degree sector and f the position within it. For h 120, s 1, v 1: hi is 2
        // and f is 0, so fr and frr are 0 and the result is (0, 1, 0), pure green.
        int hi = Mathf.FloorToInt(h / 60f) % 6;
        float f = h / 60 - hi;
        float fr = v * (1f - s);
        float fg = v * (1f - s * f);
        float frr = v * (1f - s * (1 - f));

        switch (hi)
        {
            case 0:
                return new Color(v, frr, fr);
            case 1:
                return new Color(fg, v, fr);
            case 2:
                return new Color(fr, v, frr);
            case 3:
                return new Color(fr, fg, v);
            case 4:
                return new Color(frr, fr, v);
            case 5:
                return new Color(v, fr, fg);
            default:
                return Color.white;
        }
    }
    
    /// <summary>
    /// The last two digits are tested first, so 12 and 112 give "th" while 22 gives "nd" and 101
    /// gives "st". Negative input yields a negative remainder, so it always gets "th".
    /// </summary>
    public static string GetNumberSuffix(int number)
    {
        switch(number % 100){
        case 11:
        case 12:
        case 13:
            return "th";
        default:
            switch (number%10) {
            case 1:
                return "st";
            case 2:
                return "nd";
            case 3:
                return "rd";
            default:
                return "th";
            }
        }
    }
    
    public static string GetNumberSuffixTexName(int number)
    {
        return "us_guild_ranking_" + GetNumberSuffix(number);
    }
    
    /// <summary>
    /// source is a combined code as built by ToAttr (0 fire, 1 water, 2 thunder, 3 fire+water, 4
    /// fire+thunder, 5 water+thunder, 6 all three), and attr is a single one. Unknown codes,
    /// including -1, return false.
    /// </summary>
    public static bool ContainsAttr(int source, int attr)
    {
        switch (source) {
        case 0:
            return attr == 0;
        case 2:
            return attr == 2;
        case 1:
            return attr ==1;
        case 4:
            return attr == 0 || attr == 2;
        case 5:
            return attr == 1 || attr == 2;
        case 3:
            return attr == 0 || attr == 1;
        case 6:
            return true;
        default:
            return  false;
        }
    }
    
    public static int ToAttr(bool fire, bool thunder, bool water)
    {
        int flag_f = fire ? 1 : 0;
        int flag_t = thunder ? 1 : 0;
        int flag_w = water ? 1 : 0;
        return ToAttr(flag_f, flag_t, flag_w);
    }
    
    /// <summary>
    /// Each flag must be 0 or 1. A single flag maps fire, water and thunder to 0, 1 and 2. Two or
    /// three flags sum the weights 1, 2 and 3: fire plus thunder gives 4, and all three give 6. No
    /// flags gives -1.
    /// </summary>
    public static int ToAttr(int fire, int thunder, int water)
    {
        int result = 0;
        int attrCount = fire + water + thunder;
        switch (attrCount) {
        case 0:
            result = -1;
            break;
        case 1:
            result = (0 * fire) + (1 * water) + (2 * thunder);
            break;
        case 2:
        case 3:
            result = fire + (2 * water) + (3 * thunder);
            break;
        default:
            result = -1;
            break;
        }
        return result;
    }
    
    // attr から 火水雷を取得
    public static void AttrToFlags(int attr,out bool fire,out bool thunder, out bool water)
    {
        // Inverts ToAttr: ToAttr(true, true, false) is 4, which gives fire and thunder true and
        // water false.
        fire = ContainsAttr(attr, 0);
        thunder = ContainsAttr(attr, 2);
        water = ContainsAttr(attr, 1);
    }
    
    
    
    /// <summary>
    /// coroutineで指定時間後にcallbackを呼ぶ処理
    /// </summary>
    /// <param name="time">何秒後に呼ぶか</param>
    /// <param name="callback">呼ばれるメソッド。戻り値なし。</param>
    /// <returns>IEnumerator</returns>
    public static IEnumerator WaitForSecondsCallback(float time, Action callback)
    {
        // Must be started with StartCoroutine; the callback fires once after the delay, measured
        // in scaled time.
        yield return new WaitForSeconds(time);
        callback();
    }
    
    /// <summary>
    /// 一フレーム後にcallbackを呼ぶ処理。Unity推奨？
    /// </summary>
    /// <param name="callback">呼ばれるメソッド。戻り値なし。</param>
    /// <returns>IEnumerator</returns>
    public static IEnumerator WaitForOneFrame(Action callback)
    {
        // Yielding null resumes on the next frame.
        yield return null;
        callback();
    }
    
    /// <summary>
    /// 引数に Destroy したい Object を渡すと Destroy した上で Nullを代入する関数
    /// </summary> 
    /// <param name="obj"> _obj </param>
    /// <returns> none </returns>
    public static void SafeDestroy(ref GameObject obj)
    {
        // Only the variable passed by ref is cleared; other references still point at the object
        // until Unity destroys it after the current Update loop.
        UnityEngine.Object.Destroy (obj);
        obj = null;
    }

	// ダメージ計算
	public static int CaluculateDamage(int baseAttack, int targetCount, float percentageAS, float percentageSS,  int valueAS, int valueSS, int attackerAttr, int defenderAttr, int comboNum, float random)
	{
		// 対象数で割る
		if(targetCount == 0) {
			// ゼロ除算。ゼロで割るとエラーなので1に補正。以下に同じ。
			Debug.LogWarning("Division by Zero : targetCount is 0. : Trace = " + UnityEngine.StackTraceUtility.ExtractStackTrace());
			targetCount = 1;
		}

		int damage = 0;
		// Integer division splits the attack across targets and halves it. Example: 1000 attack, 2
		// targets and percentages 0.1 plus 0.2 give 250, then 325. An AISHOU factor of 1.5 makes
		// 487, combo 10 adds 48 for 535, and random 0.9 gives 481, before the flat values and the
		// floor of 1. Each cast truncates toward zero.
		int _damage = (baseAttack/targetCount) / 2;
		damage = _damage + (int)(_damage * (percentageAS + percentageSS));
		// 属性倍率
		if (attackerAttr != -1) {
			// -1 means no attribute, as ToAttr returns for no flags, and would be an invalid
			// index, so the lookup is skipped.
			damage = (int)(damage * Consts.AISHOU[attackerAttr,defenderAttr]); // こん棒以外の場合はそのまま
		}
		// コンボ数でダメージが増える
		damage += (int)(damage * (comboNum * 0.01f));
		// ランダム
		damage = (int)(damage * random);
		// ダメージアップ
		damage += valueAS + valueSS;

		// 最低ダメージ補正
		if (damage < 1) {
			damage = 1;
		}
		return damage;
	}
	
	// スキルダメージ計算
	public static int CaluculateSSDamage(int attack, float percentage, int value, int skillAttr, int defenderAttr, int comboNum, float random, SkillData.Type skillType = SkillData.Type.Attack)
	{
		// パーセンテージが高ければ+アタック値されるので、効果と価値のバランスが悪いスキル
		int damage = attack;
		// There is no target split or halving here. Meteor uses attack times percentage alone,
		// while other types add that product to attack: attack 200 with 0.5 gives 100 for Meteor
		// and 300 otherwise.
		if(skillType == SkillData.Type.Meteor){
			damage = (int)(attack * percentage);
		}
		else{
			damage = attack + (int)(attack * percentage);
		}
		// 属性倍率
		if (skillAttr != -1) {
			damage = (int)(damage * Consts.AISHOU[skillAttr, defenderAttr]); // こん棒以外の場合はそのまま
		}
		
		// コンボ数でダメージが増える
		damage += (int)(damage * (QuestManager.GetInstance().comboNum * 0.01f));
		// ランダム
		damage = (int)(damage * random);
		// ダメージアップ
		damage += value;

		// 最低ダメージ補正
		if (damage < 1) {
			damage = 1;
		}
		
		return damage;
	}

	/// <summary>
	/// Same split, halving, attribute and random steps as CaluculateDamage, with one percentage and
	/// one flat value and no combo bonus.
	/// </summary>
	public static int CaluculatePlayerDamage(int baseAttack, int targetCount, float percentage, int value, int attackerAttr , int defenderAttr,float random) {
		// 対象数で割る
		if(targetCount == 0) {
			// ゼロ除算。ゼロで割るとエラーなので1に補正。以下に同じ。
			Debug.LogWarning("Division by Zero : targetCount is 0. : Trace = " + UnityEngine.StackTraceUtility.ExtractStackTrace());
			targetCount = 1;
		}
	
		int damage = 0;
		int _damage = (baseAttack / targetCount) / 2;

		damage = _damage + (int)(_damage * percentage);
		// 属性倍率
		if (attackerAttr != -1) {
			damage = (int)(damage * Consts.AISHOU[attackerAttr,defenderAttr]); // こん棒以外の場合はそのまま
		}
		// ランダム
		damage = (int)(damage * random);
		// ダメージアップ
		damage += value;

		// 最低ダメージ補正
		if (damage < 1) {
			damage = 1;
		}
		return damage;
	}

	// 攻撃力ガード計算
	public static int CalculateGuardDamage(int attack, int attackAttr , int guardAttr , int paramType, int guardValue)
	{
		// guardAttr is a bit mask, and the guard applies when bit attackAttr is set (the shift
		// binds tighter than &). paramType 2 subtracts guardValue; paramType 1 removes that
		// percentage, so attack 200 with 25 gives 150. Any other paramType, or an unset bit,
		// returns attack unchanged.
		int damage = attack;

		// 特定属性に対して防御力アップ計算
		if((1 << attackAttr & guardAttr) != 0){
			if(paramType == 2){
				damage = attack - guardValue;
			}
			else if(paramType == 1){
				damage = attack - (int)((float)attack * (float)guardValue / 100f);
			}
		}
		return damage;
	}
	
	// 攻撃力減少計算
	public static int CalculateWeakenAttributeDamage(int attack, int attackAttr , int weakenAttr , int paramType, int weakenValue)
	{
		// Mirrors CalculateGuardDamage but adds instead: paramType 1 with 25 on attack 200 gives
		// 250.
		int damage = attack;
		
		// 特定属性に対して防御力ダウン計算
		if((1 << attackAttr & weakenAttr) != 0){
			if(paramType == 2){
				damage = attack + weakenValue;
			}
			else if(paramType == 1){
				damage = attack + (int)((float)attack * (float)weakenValue / 100f);
			}
		}
			
		return damage;
	}

    public static string GetFrameName(int attr,int rarity = 1)
    {
        string frame = string.Empty;

        switch (attr)
        {
            case Consts.ATTR_F:
                frame = "own_frame3";
                break;
            case Consts.ATTR_W:
                frame = "own_frame1";
                break;
            case Consts.ATTR_T:
                frame = "own_frame2";
                break;
            default:
                break;
        }
        if(rarity >= 9){
            frame+="_ss";
        }
        return frame;
    }

    /// <summary>
    /// Text of 20 characters or fewer is returned as is; a 21-character text becomes 20 characters
    /// plus "...". A null comment throws.
    /// </summary>
    public static string CommentToShort(string comment)
    {
        string shortComment = comment;
        if (comment.Length > SHORT_COMMENT_SIZE) {
            shortComment = comment.Substring(0, SHORT_COMMENT_SIZE) + "...";
        }
        return shortComment;
    }

    /// <summary>
    /// Adds a line break before each SYS_AKA_CODE occurrence and before each '['. A single space in
    /// front of '[' is removed first, so the previous line does not end with it: "Name [Tag]"
    /// becomes "Name\n[Tag]".
    /// </summary>
    public static string MultiLineCardName(string cardNameOrigin)
    {
        string multiLineCardName = "";
        string akaStr = GameString.GetString("SYS_AKA_CODE");
        multiLineCardName = cardNameOrigin.Replace(akaStr,"\n" + akaStr).Replace(" [","[").Replace("[","\n[");
        return multiLineCardName;
    }

    /// <summary>
    /// "Name [Tag]" gives "Name". When '[' is absent or at position 0, the input comes back
    /// unchanged.
    /// </summary>
    public static string CutCardName(string cardNameOrigin)
    {
        int p = cardNameOrigin.IndexOf('[');

        if (0 < p) {
            string result = cardNameOrigin.Remove(p, cardNameOrigin.Length - p);
            return result.TrimEnd();
        }
        else {
            return cardNameOrigin;
        }
    }

    /// <summary>
    /// 属性をテキストに
    /// </summary>
    /// <param name="attr">引数は火水雷で0,1,2是非数字を使ってね</param>
    /// <returns>返ってくるのは属性名</returns>
    public static string AttributeToText(int attr)
    {
        switch (attr) {
        case Consts.ATTR_F:
            return GameString.GetString("SYS_FIRE");
        case Consts.ATTR_T:
            return GameString.GetString("SYS_THUNDER");
        case Consts.ATTR_W:
            return GameString.GetString("SYS_WATER");
        default:
            return string.Empty;
        }
    }

    /// <summary>
    /// DateTime subtraction ignores Kind, so time must already be UTC to get true seconds since the
    /// Unix epoch.
    /// </summary>
    public static int DateTimeToUnixTime(DateTime time)
    {
        DateTime unixTimeStart = new DateTime(1970, 1, 1,0,0,0,DateTimeKind.Utc);
        return (int)((time - unixTimeStart).TotalSeconds);
    }

    /// <summary>
    /// Groups helpers as mutual first, then isFollowing only, then isFollower only, then the rest.
    /// OrderBy is stable, so input order is kept within each group; a new array is returned.
    /// </summary>
    public static HelperData[] SortHelpers(HelperData[] helpers)
    {
        return helpers.OrderBy((h) =>
            {
                if(h.status.isFollowing && h.status.isFollower){
                    return 0;
                }
                else if(h.status.isFollowing){
                    return 1;
                }
                else if(h.status.isFollower){
                    return 2;
                }
                else{
                    return 3;
                }
            }
        ).ToArray();
    }

    public static string MakeAccountEmptyErrorText_us(bool isEmail)
    {
        string format = GameString.GetString("ADVANCED_ERROR_MAIL_EMPTY");
        if (isEmail) {
            return string.Format(format, GameString.GetString("EMAIL"));
        }
        else {
            return string.Format(format, GameString.GetString("CHILD_ID"));
        }
    }

    /// <summary>
    /// 'C, C+, ... A+, S, SS'の文字列を返す
    /// </summary>
    public static string GetRarityText(int cardRarety)
    {
        // cardRarety(1~9  C ~ SS)
        string result = string.Empty;
        if (cardRarety == 1) {
            result = "C";
        }
        else if (cardRarety == 2) {
            result = "C+";
        }
        else if (cardRarety == 3) {
            result = "B";
        }
        else if (cardRarety == 4) {
            result = "B+";
        }
        else if (cardRarety == 5) {
            result = "A";
        }
        else if (cardRarety == 6) {
            result = "A+";
        }
        else if (cardRarety == 7) {
            result = "S";
        }
        else if (cardRarety == 9) {
            result = "SS";
        }
        else {
            result = string.Empty;
        }
        return result;
    }

    /// <summary>
    /// Float Random.Range can return either bound, so a hitRatio of 1 or more always hits and below
    /// 0 never does. A hitRatio of 0.3 hits about 30% of the time.
    /// </summary>
    public static bool Roulette(float hitRatio)
    {
        {
            //0~1の乱数
            float rand = UnityEngine.Random.Range(0.0f, 1.0f);
            if (rand <= hitRatio) {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Takes the first awakeSkillLevel entries, capped at the array length: level 2 with 5 skills
	/// gives 2, and level 7 gives all 5. A null array or a level of 0 or less gives an empty array.
	/// </summary>
	public static SkillData[] GetValidAwakeSkills(UserDeckData param)
	{
		if (param.AwakeSkills != null) {
			List<SkillData> skillArray = new List<SkillData>();
			int validSkillCount = Mathf.Min(param.awakeSkillLevel, param.AwakeSkills.Length);
			for (int i = 0; i < validSkillCount; ++i) {
				SkillData skill = param.AwakeSkills[i];
				skillArray.Add(skill);
			}

			return skillArray.ToArray();
		}
	
		return new SkillData[0];
	}
    
    /// <summary>
    /// Unknown attributes fall back to the fire background.
    /// </summary>
    public static string GetSSCardBackgroundPath(int attr)
    {
        string path = "Textures/CardStatusView/bg_";
        switch (attr) {
            case Consts.ATTR_F:
                path += "fire";
                break;
            case Consts.ATTR_W:
                path += "water";
                break;
            case Consts.ATTR_T:
                path += "thunder";
                break;
            default:
                path += "fire";
                break;
        }
        return path;
    }

	/// <summary>
	/// レアリティ画像取得
	/// </summary>
	/// <returns>The rare icon path.</returns>
	/// <param name="rarity">Rarity.</param>
    public static string GetRareIconName(int rarity)
    {
        // Unknown rarities log an error and return an empty name instead of throwing.
        string fileName = string.Empty;
        switch(rarity){
        case 1:
            fileName = "rare_C";
            break;
        case 2:
            fileName = "rare_Cplus";
            break;
        case 3:
            fileName = "rare_B";
            break;
        case 4:
            fileName = "rare_Bplus";
            break;
        case 5:
            fileName = "rare_A";
            break;
        case 6:
            fileName = "rare_Aplus";
            break;
        case 7:
            fileName = "rare_S";
            break;
        case 8:
			fileName = "rare_Splus";
			break;
        case 9:
            fileName = "rare_SS";
            break;
			
        default:
            Debug.LogError("Unknown Rarity!! rarity = " + rarity);
            break;
        }
        
        return fileName;
    }

	// 名前から子Transformを探索する
	public static Transform TransformFind(Transform host, string name)
	{
		// Depth-first, pre-order search, checking host itself first. With duplicate names, the
		// match reached earliest in child order wins; null means no match.
		if (host.name == name) {
			return host;
		}

		int childTransformCount = host.GetChildCount();
		for (int i = 0; i < childTransformCount; ++i) {
			Transform childTransform = host.GetChild(i);
			Transform target = TransformFind(childTransform, name);
			if (target != null) {
				return target;
			}
		}

		return null;
	}


	// Transform初期化
	public static void InitTransform(Transform trans)
	{
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
	}
	
	
	// ビルボード化させたい時使う(呼び出し先Updateでないと追従できません
	public static void SetBillBoard(GameObject _obj, Camera _cam)
	{	
		// Turns the object's forward axis toward the camera position.
		_obj.transform.rotation = Quaternion.LookRotation(_cam.transform.position - _obj.transform.position);
	}
}
