using UnityEngine;
using System;
using System.IO;



public class ImageCache{
	/// <summary>
	/// Set once when the class is first used; every path here is this value plus a slash and a
	/// name.
	/// </summary>
	public static string IMAGECACHE_PATH = Application.temporaryCachePath;
	public bool isLoaded;

    public static bool checkImageExists(string imgName){
        string path = IMAGECACHE_PATH + "/" + imgName;
        if (File.Exists (path)) {
            return true;
        }
        return false;
    }

    // キャッシュファイルへのパスを返す
    public static string getCachePath(string imgName){
        string path = IMAGECACHE_PATH + "/" + imgName;
        string resultPath = "file://" + path;

        return resultPath;
    }

    //IOが別スレッドで動いて、trを取り損ねるため、ここでthrow
    public static void write2Cache(string imgName, byte[] bytes ,RequestImageAction action)
    {
        // Empty data counts as a missing image: the retry count is logged and the exception
        // carries the action.
        if(bytes.Length <= 0){
            Debug.Log("ImageCache: " + action.retryCount);
            throw new ImageNotFoundException(action.imgName){action = action};
        }

        string path = IMAGECACHE_PATH + "/" + imgName;
        // An existing cache file wins: nothing is written and isFinished is not set on this path.
        if (File.Exists (path)) {
            return;
        }

        // Temporary name, e.g. Time.time of 2.5 s with draws 417 and 88 gives "2500_417_88";
        // Random.Range(0,1000) yields 0 to 999.
        string newFileName = Convert.ToString(Time.time * 1000f) + "_" + UnityEngine.Random.Range(0,1000) + "_" + UnityEngine.Random.Range(0,1000);
        string newFilePath = IMAGECACHE_PATH + "/" + newFileName;

        try{
            File.WriteAllBytes(newFilePath, bytes);
        } catch (Exception e) {
            Debug.Log("Image Cache Write Exception: " + e.ToString());
            // Removes any partial file before reporting; a failed delete is only logged.
            try{
                if (File.Exists(newFilePath))
                {
                    File.Delete(newFilePath);
                }
            }catch(Exception){
                Debug.LogError("Cache File Delete Error. path:" + newFilePath);
            }
        
            // isFinished is set on both the failure and success paths before control leaves.
            action.isFinished = true;
            throw new CacheException();
        }
        action.isFinished = true;

        // If another write created the final file meanwhile, the move is skipped and the temporary
        // file stays in the folder.
        if(!checkImageExists(imgName)){
            File.Move(newFilePath,path);
        }
    }

    // キャッシュファイルへのパスを返す( File IO用 )
    public static string getCachePath4FileIO(string imgName){
        string path = IMAGECACHE_PATH + "/" + imgName;

        return path;
    }

    public static void DeleteImageCacheAtPath(string imgName)
    {
        // Uses the same cache path as every other method here.
        string path = IMAGECACHE_PATH + "/" + imgName;
        Debug.Log("Delete File:" + path);
        File.Delete(path);
    }

    public static bool CheckImageCacheAvailable()
    {
        string dirPath = IMAGECACHE_PATH + "/";
        // Any file counts, including temporary files left behind by skipped moves.
        var files = Directory.GetFiles(dirPath);
        return files.Length > 0;
    }

    public static void DeleteImageCacheAll()
    {
        string dirPath = IMAGECACHE_PATH + "/";
        foreach (string file in System.IO.Directory.GetFiles(dirPath))
        {
            Debug.Log("Delete File:" + file);
            System.IO.File.Delete(file);
        }
    }

    public static void DeleteImageCacheAll_old()
    {
        string dirPath = string.Format("{0}/", IMAGECACHE_PATH);
        //ファイルの削除
        foreach (string file in System.IO.Directory.GetFiles(dirPath))
        {
            Debug.Log("Delete File:" + file);
            System.IO.File.Delete(file);
        }
    }

    /// <summary>
    /// Recurses into subdirectories before deleting files; directories themselves remain. An
    /// exception ends the walk at that level only and is logged as a warning.
    /// </summary>
    public static void DeleteFileRecursive(string path)
    {
        try{
            string[] dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs)
            {
                DeleteFileRecursive(dir);
            }
            
            
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                Debug.Log("Delete File:" + file);
                File.Delete(file);
            }
        }catch(Exception e){        
            Debug.LogWarning("Delete File Exception : " + e.Message);
        }
    }

    public static void DeleteCookie()
    {
        // Cookies sits one level above the cache directory.
        string dirPath = string.Format("{0}/../Cookies/", IMAGECACHE_PATH);
        //ファイルの削除
        foreach (string file in System.IO.Directory.GetFiles(dirPath))
        {
            Debug.Log("Delete Cookie:" + file);
            System.IO.File.Delete(file);
        }
    }

	// write to cache
	public static void write2Cache(string imgName, byte[] bytes)
	{
		// Same temp-then-move scheme as the other write2Cache, but with no empty-data check and no
		// exception handling, so write errors reach the caller.
		string path = IMAGECACHE_PATH + "/" + imgName;
		if (File.Exists (path)) {
			return;
		}

		// tmpファイルを作る
		string newFileName = Convert.ToString(Time.time * 1000f) + "_" + UnityEngine.Random.Range(0,1000) + "_" + UnityEngine.Random.Range(0,1000);
		string newFilePath = IMAGECACHE_PATH + "/" + newFileName;

		File.WriteAllBytes(newFilePath, bytes);

		if(!checkImageExists(imgName)){
			File.Move(newFilePath,path);
		}
	}

    public static void CreateTutorialImageCache(){

        //写真読み込み
        UnityEngine.Object[] tutorialPics = Resources.LoadAll("Tutorial", typeof(Texture2D));
        
        // Each tutorial texture is cached as its asset name plus .png; a failure on one image is
        // logged and the loop moves on to the next.
        foreach(UnityEngine.Object image in tutorialPics){
            try {
                string path = ((Texture2D)image).name + ".png";
                Debug.Log("Tutorial Cache:" + path);
                write2Cache(
                path,
                ((Texture2D)image).EncodeToPNG());
            }catch(Exception e){
                Debug.Log(e.Message);
            }
        }
    } 
}
