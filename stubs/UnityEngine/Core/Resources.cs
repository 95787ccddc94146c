// Stand-in for UnityEngine.Resources and TextAsset: assets are read from the folder "Resources"
// beside the running assemblies (.txt/.json/.bytes -> TextAsset, .png/.jpg -> blank Sprite/Texture2D).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes, string name)
        {
            data = bytes;
            this.name = name;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static readonly string[] textExt = { ".txt", ".json", ".bytes", ".xml", ".csv" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // Null when no file of a fitting kind exists.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out Object cached) && Object.Alive(cached))
            {
                return cached;
            }
            string name = Path.GetFileName(path);
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object result = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(basePath, textExt);
                if (file != null)
                {
                    result = new TextAsset(File.ReadAllBytes(file), name);
                }
            }
            if (result == null && FindFile(basePath, imageExt) != null)
            {
                // Each requested type builds its own 1x1 texture. A Sprite and a Texture2D loaded
                // from the same path therefore share no texture, unlike Unity, where the sprite's
                // texture is the same Texture2D that Load returns.
                Texture2D tex = new Texture2D(1, 1);
                tex.name = name;
                if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
                {
                    result = tex;
                }
                else if (systemTypeInstance.IsAssignableFrom(typeof(Sprite)))
                {
                    result = Sprite.Create(tex, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
                }
            }
            loaded[(path, systemTypeInstance)] = result;
            return result;
        }

        static string FindFile(string basePath, string[] extensions)
        {
            foreach (string ext in extensions)
            {
                if (File.Exists(basePath + ext))
                {
                    return basePath + ext;
                }
            }
            return null;
        }
    }
}
