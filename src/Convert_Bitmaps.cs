using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Will convert all bmp files in Resources to files with transparent background in Directory 'Converted'.
/// </summary>
public class Convert_Bitmaps : MonoBehaviour
{
    public string folder = "Resources";
    public bool ForC6 = true;

    void Start ()
    {
        ConvertImages();
	}

    void ConvertImages()
    {
        string path = Application.dataPath + "/" + folder + "/";
        List<string> fileList = GetAllFiles(path);
        ConvertFiles(fileList, path);
    }

    /// <summary>
    /// converts list of files
    /// </summary>
    /// <param name="files"></param>
    private void ConvertFiles(List<string> files,string path)
    {
        for (int i = 0; i < files.Count; i++)
        {
            ConvertFile(files[i],path);
        }
    }

    /// <summary>
    /// Converts a single file
    /// </summary>
    /// <param name="file"></param>
    private void ConvertFile(string file,string path)
    {
        // Paths are expected to use '/'; subFolder is the subfolder relative to path, e.g. "Sub/" for
        // path + "Sub/x.bmp".
        int lastIndex = file.LastIndexOf('/');
        string subFolder = file.Substring(path.Length, lastIndex + 1 - path.Length);
        // Skips files already inside the output folder.
        if (subFolder == "Converted/")
            return;
        // Drops the 4-character ".bmp" extension, since Resources.Load takes names without one.
        string FileName = file.Substring(lastIndex + 1, file.Length - lastIndex - 1 - 4);
        string newFileName = "c" + FileName;

        // Resources.Load only finds the file when folder is a Resources folder; otherwise tex is
        // null and the next line throws.
        Texture2D tex = (Texture2D)Resources.Load(subFolder+FileName, typeof(Texture2D));

        // Empty texture is used to create alpha channel, the size is the same as the original texture.
        Texture2D newTex = new Texture2D(tex.width, tex.height);

        Color32[] colors = tex.GetPixels32();



        // Only exact RGB matches become transparent; nearby shades remain opaque.
        for (int i = 0; i < colors.Length; i++)
        {
            if (ForC6)
            {
                if (colors[i].r == 246 && colors[i].g == 250 && colors[i].b == 172)
                {
                    colors[i].a = 0;
                }

            }
            else
            {
                if (colors[i].r == 250 && colors[i].g == 250 && colors[i].b == 170)
                {
                    colors[i].a = 0;
                }
            }
        }

        newTex.SetPixels32(colors);
        newTex.Apply();
        byte[] bytes = newTex.EncodeToPNG();

        // Writing fails if the Converted folder does not exist.
        System.IO.File.WriteAllBytes(Application.dataPath + "/" + folder + "/"+ "Converted/" + newFileName + ".png", bytes);

        Destroy(newTex);

        return;
    }

    /// <summary>
    /// gets file names for a path recursively (also files in folders)
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private List<string> GetAllFiles(string path)
    {
        List<string> result = new List<string>();
        //recursively get folders
        string[] folders = Directory.GetDirectories(path);
        for (int i = 0; i < folders.Length; i++)
            result.AddRange(GetAllFiles(folders[i]));

        //get files
        string[] files = Directory.GetFiles(path);
        for (int i = 0; i < files.Length; i++)
            if (files[i].Substring(files[i].Length - 4) == ".bmp")
                result.Add(files[i]);

        return result;
    }
}
