/*
 * Holds a user's sign-in details parsed from server JSON; the caller must set type before
 * json2Data runs, because that field alone decides which keys are read. Type 3 fills email,
 * question ID and the decoded answer; any other value fills the Google account and the ps flag;
 * userId and guestId are read in both cases.
 */
using UnityEngine;

public class AdvancedUserData : AbstractData 
{
	public int type; // 3:クイズ, 4:Google認証

	public const int ADVANCEDUSER_QUIZ = 3;
	public const int ADVANCEDUSER_GOOGLE = 4;

	public string googleAccount;
    public bool isPasswordSet;
	public string email;
	public int secretQuestionType;
	public string secretQuestionAnswer;
	public int userId;
	public int guestId;

	/*
    this json2Data function will be overwrite separately by sub-classes
    */
	public override void json2Data(JSONObject jsonObject){
		// Any type other than 3, including the default 0, takes the Google branch.
		if(type == ADVANCEDUSER_QUIZ){ //クイズ利用時

			this.email = getJsonStrField(jsonObject,"email");	//メールアドレス
			this.secretQuestionType = getJsonIntField(jsonObject,"secretQuestionType"); //秘密の質問ID
			this.secretQuestionAnswer = convertJSONUnicode2UTF8(getJsonStrField(jsonObject,"secretQuestionAnswer"));	//秘密の質問への回答
			
		}else{ //google認証時
			this.googleAccount = getJsonStrField(jsonObject,"googleAccount");
            this.isPasswordSet = getJsonBoolField(jsonObject, "ps");
		}
		this.userId = getJsonIntField(jsonObject,"userId");	//mobageユーザID
		this.guestId = getJsonIntField(jsonObject,"guestId");	//ユーザID
	
	}

	/*
    this function is only for debug
    */
	public void printData(){
        // The answer is printed as *** when it has a value, so the log shows only whether one is
        // set.
        Debug.Log("type: " + this.type + ", googleAccount: " + this.googleAccount + ", email: " + this.email + ", secretQuestionType: " + this.secretQuestionType + ", secretQuestionAnswer: " + (string.IsNullOrEmpty(this.secretQuestionAnswer) ? string.Empty : "***") + ", userId: " + this.userId + ", guestId: " + this.guestId + ", isPasswordSet: " + this.isPasswordSet);
	}

	public override bool validateData(){
		return true;
	}
}
