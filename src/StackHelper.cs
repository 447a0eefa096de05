using UnityEngine;
using System.Diagnostics;

/// <summary>
/// スタックヘルパー
/// 
/// エディタで実行した場合は Debug.LogError を使用しログに出力します。
/// 実機で実行した場合はエラー内容とファイル名、行番号を文字列で返します。
/// </summary>
public static class StackHelper{

    /// <summary>
    /// エラー報告
    /// </summary>
    /// <param name="Message">プログラマーへ向けたエラーメッセージ</param>
    public static string ReportError(string Message)
    {
#if UNITY_IPHONE
        StackFrame stackFrame    = new StackFrame( 1, true );
        string     FileName      = stackFrame.GetFileName();
        int        LineNumber    = stackFrame.GetFileLineNumber();

        return "Error: " + Message + "\nFile: " + FileName + "\nLine: " + LineNumber;
#else
        UnityEngine.Debug.LogError( Message );
        return null;
#endif
    }

    /// <summary>
    /// 現在の関数の呼び出し行取得
    /// </summary>
    public static int __LINE__
    { 
        get
        {
#if UNITY_IPHONE
            StackFrame stackFrame = new StackFrame( 1, true );
            int        nRes       = 0;
            nRes += stackFrame.GetFileLineNumber();
#else
            int        nRes       = 0;
#endif
            return     nRes;
        } 
    }
   
    /// <summary>
    /// 現在の関数のファイル名取得
    /// </summary>
    public static string __FILE__
    { 
        get 
        {
#if UNITY_IPHONE
            StackFrame stackFrame = new StackFrame( 1, true );
            string     sRes       = stackFrame.GetFileName();   
            string     sCopy      = string.Copy( ( string.IsNullOrEmpty( sRes ) ) ? string.Empty : sRes );
#else
            string     sCopy      = string.Empty;
#endif
            return ( string.IsNullOrEmpty( sCopy ) ) ? string.Empty : sCopy; 
        } 
    }


};
