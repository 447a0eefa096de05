/*
 * Sends client-side reports to the server. PostSubData packs a PostType code and a free-form
 * string into a SimpleNetworkAction aimed at "/client/post", fires it, and logs the pair without
 * waiting for or reading any reply.
 */
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////
// サーバーへの送信を管理
////////////////////////////////////////////////////////////////////////////////
public class AsyncManager : EL_Singleton<AsyncManager>
{
	public enum PostType
	{
		IMAGE_ERROR = 0,	// 画像読み込みエラー
		CHEAT_USER,			// 非対戦チートユーザー
		MAX,
	}

	protected override void Initialize()
	{
	}

	// 共通の送信方法
	public void PostSubData(PostType type, string data)
	{
		// 送信準備
		SimpleNetworkAction action = new SimpleNetworkAction();
		action.setURL("/client/post");

		// パラメーター
		List<PostData> save_post_params = new List<PostData>();
		// The enum goes out as its integer value, so IMAGE_ERROR posts 0 and CHEAT_USER posts 1.
		save_post_params.Add(new PostData("type", (int)type));
		save_post_params.Add(new PostData("body", data));
		action.preparePostData(save_post_params);

		// 送信を投げてたら、基本無視
		action.doAction();
		Debug.Log("PostSubData:" + type + " - " + data);
	}
}
