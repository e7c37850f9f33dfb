/*
 * Loads PNG images and MP3 clips with a parry prefix from the plugin's own folder into static
 * lists, then applies Harmony patches. A prefix on the style HUD's point-adding method checks
 * whether the second argument's text contains "parry". If it does, the prefix flashes a random
 * image on the object named "Canvas" and plays a random clip. The overlay component is attached on
 * the first parry and builds its image object in its own Awake, so images must already be loaded
 * by then. Clips load asynchronously, so an early parry may find fewer sounds than there are
 * files.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using HarmonyLib;
using BepInEx;
using UnityEngine.UI;

namespace imNotGonnaSugarcoatIt
{
    /// <summary>
    /// Shows one centered image at full opacity and fades it linearly to transparent over duration
    /// seconds; each new trigger restarts the fade.
    /// </summary>
    public class ParryScreenOverlay : MonoBehaviour
    {
        private GameObject customImageObj;
        private Image imageComp;
        private float timer;
        private float duration = 1f;
        private bool isShowing = false;

        /// <summary>
        /// The image child is created only if images exist when the component is added; otherwise
        /// this overlay never shows an image, even if images appear later.
        /// </summary>
        void Awake()
        {
            if (Plugin.CustomParryImages != null && Plugin.CustomParryImages.Count > 0)
            {
                customImageObj = new GameObject("SugarcoatImageCentered");
                customImageObj.transform.SetParent(transform, false);

                RectTransform rt = customImageObj.AddComponent<RectTransform>();
                rt.anchorMin = new Vector2(0.5f, 0.5f);
                rt.anchorMax = new Vector2(0.5f, 0.5f);
                rt.pivot = new Vector2(0.5f, 0.5f);
                rt.anchoredPosition = Vector2.zero;
                // The box is a fixed 413 by 360 canvas units whatever the texture's size, so
                // images are scaled to fit it.
                rt.sizeDelta = new Vector2(413f, 360f); 
                
                customImageObj.AddComponent<CanvasRenderer>();
                imageComp = customImageObj.AddComponent<Image>();
                
                customImageObj.SetActive(false);
            }
        }

        /// <summary>
        /// The timer and flag are reset even without an image object; Update then ignores them
        /// because it checks the same objects.
        /// </summary>
        public void TriggerParryEffect()
        {
            timer = duration;
            isShowing = true;

            if (customImageObj != null && imageComp != null && Plugin.CustomParryImages.Count > 0)
            {
                // Range with int arguments excludes the maximum, so with 3 images the index is 0,
                // 1 or 2.
                int randomIndex = UnityEngine.Random.Range(0, Plugin.CustomParryImages.Count);
                Texture2D selectedTex = Plugin.CustomParryImages[randomIndex];
                
                Sprite sprite = Sprite.Create(
                    selectedTex, 
                    new Rect(0, 0, selectedTex.width, selectedTex.height),
                    new Vector2(0.5f, 0.5f)
                );
                
                imageComp.sprite = sprite;
                Color col = imageComp.color;
                col.a = 1f;
                imageComp.color = col;
                
                customImageObj.SetActive(true);
            }
        }

        void Update()
        {
            if (isShowing && customImageObj != null && imageComp != null)
            {
                timer -= Time.deltaTime;
                // Example: with duration 1 and 0.25 s elapsed, timer is 0.75 and alpha 0.75;
                // clamping holds alpha at 0 once timer goes negative.
                float ratio = Mathf.Clamp01(timer / duration);
                
                Color col = imageComp.color;
                col.a = ratio;
                imageComp.color = col;

                if (timer <= 0f)
                {
                    isShowing = false;
                    customImageObj.SetActive(false);
                }
            }
        }
    }

    [BepInPlugin("com.yourname.ultrakill.imnotgonnasugarcoatit", "imNotGonnaSugarcoatIt", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        public static List<Texture2D> CustomParryImages = new List<Texture2D>();
        public static List<AudioClip> CustomParrySounds = new List<AudioClip>();

        void Awake()
        {
            // Info.Location is the plugin assembly's path, so media files are looked up beside the
            // DLL.
            string folder = Path.GetDirectoryName(Info.Location);

            // Ładuj wszystkie pliki graficzne z prefiksem parry_image
            string[] imgFiles = Directory.GetFiles(folder, "parry_image*.png");
            foreach (var file in imgFiles)
            {
                byte[] fileData = File.ReadAllBytes(file);
                // LoadImage replaces the texture's size and contents with the decoded PNG.
                Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(fileData);
                CustomParryImages.Add(tex);
            }

            // Ładuj wszystkie pliki audio z prefiksem parry_sound
            string[] sndFiles = Directory.GetFiles(folder, "parry_sound*.mp3");
            foreach (var file in sndFiles)
            {
                // Each file loads in its own coroutine, so clips join the list in completion
                // order, not file order, and Awake returns before any finish.
                StartCoroutine(LoadAudioClip(file));
            }

            new Harmony("com.yourname.ultrakill.ftoparry2").PatchAll();
        }

        /// <summary>
        /// Failed requests are dropped without notice; only successful loads reach the list.
        /// </summary>
        IEnumerator LoadAudioClip(string path)
        {
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file://" + path, AudioType.MPEG))
            {
                yield return www.SendWebRequest();
                if (www.result == UnityWebRequest.Result.Success)
                {
                    CustomParrySounds.Add(DownloadHandlerAudioClip.GetContent(www));
                }
            }
        }
    }

    [HarmonyPatch(typeof(StyleHUD), "AddPoints")]
    public class StyleParryPatch
    {
        [HarmonyPrefix]
        public static void Prefix(object[] __args)
        {
            // AddPoints arguments are read by position, and the second is treated as the style
            // stat name.
            if (__args == null || __args.Length < 2) return;

            string statStr = __args[1]?.ToString();
            if (string.IsNullOrEmpty(statStr)) return;

            // Any stat name containing "parry" counts, in any letter case.
            if (statStr.ToLower().Contains("parry"))
            {
                // Obraz
                GameObject canvasObj = GameObject.Find("Canvas");
                if (canvasObj != null)
                {
                    ParryScreenOverlay overlay = canvasObj.GetComponent<ParryScreenOverlay>();
                    // The overlay is added to the canvas once and reused for later parries.
                    if (overlay == null)
                    {
                        overlay = canvasObj.AddComponent<ParryScreenOverlay>();
                    }
                    overlay.TriggerParryEffect();
                }

                // Audio
                if (Plugin.CustomParrySounds != null && Plugin.CustomParrySounds.Count > 0)
                {
                    int randomIndex = UnityEngine.Random.Range(0, Plugin.CustomParrySounds.Count);
                    AudioClip selectedClip = Plugin.CustomParrySounds[randomIndex];
                    
                    // A fresh object for each parry lets sounds overlap; it is destroyed after the
                    // clip's length in seconds.
                    GameObject sndObj = new GameObject("ParrySoundObj");
                    AudioSource source = sndObj.AddComponent<AudioSource>();
                    source.clip = selectedClip;
                    source.volume = 1.0f;
                    source.Play();
                    GameObject.Destroy(sndObj, selectedClip.length);
                }
            }
        }
    }
}
