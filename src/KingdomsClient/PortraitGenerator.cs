/*
 * Composites a character portrait from layered texture files into a RenderTexture. A static
 * constructor reads hair colours, hair colour pivots and a text asset that lists the texture file
 * names in each avatar folder. That listing then answers every question about which variations
 * exist. RenderPortrait takes an array of attribute indices and draws the chosen gender's layers
 * in a fixed order into a temporary texture, recolouring hair and beard through shared
 * per-attribute materials. It then copies the result into the caller's texture through a
 * ClearAlpha material. The cached materials are released only in Destroy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace KingdomsClient
{
    public static class PortraitGenerator
    {
        private const string FemaleHelmetHairFilename = "POR_FEM_HAIR_FOR_HELMET";
        private const string BaseFolder = "Assets/Resources/Avatar/";
        /// <summary>
        /// Special hair layer drawn under female helmets; file names with this prefix are filtered
        /// out of the normal hair variation list.
        /// </summary>
        private const string FemaleHelmetHairPath = "Assets/Resources/Avatar/POR_Female/Hair/POR_FEM_HAIR_FOR_HELMET";
        /// <summary>
        /// Zero means not yet measured; see TargetTextureDimensions.
        /// </summary>
        private static Vector2 ms_cachedTargetTextureDimensions;

        /// <summary>
        /// Maps a folder path ending in a slash, e.g. Assets/Resources/Avatar/POR_Male/Face/, to
        /// the file names listed for it, in listing order.
        /// </summary>
        private static readonly Dictionary<string, List<string>> ResourceDictionary = new Dictionary<string, List<string>>();

        static PortraitGenerator()
        {
            ClientSharedUISetup setup;

            // Outside play mode the shared settings come from a prefab in Resources, so this class
            // also works in the editor.
            if (Application.isPlaying)
                setup = Client.Instance.SharedUISettings;
            else
                setup = (Resources.Load("ClientSharedUISettings") as GameObject).GetComponent <ClientSharedUISetup>();

            // These colours and pivots are replaced by BuildResourcePathDictionary on the last
            // line, so the values from the text asset are the ones that remain.
            HairColors.Clear();
            foreach (var color in setup.AvatarHairColours)
            {
                HairColors.Add(color);
            }

            HairColorPivots.Clear();
            foreach (var pivot in setup.AvatarHairColourPivots)
            {
                HairColorPivots.Add(pivot);
            }

            BuildResourcePathDictionary(Resources.Load<TextAsset>("PortraitTextureDictionary").text);
        }

        public static bool IsRenderableAttributeType(PortraitAttributeType attributeType)
        {
            // Gender and hair colour have no textures of their own; they change how other layers
            // are chosen or coloured.
            return attributeType != PortraitAttributeType.Gender && attributeType != PortraitAttributeType.HairColour;
        }

        public static int AttributeVariationCount(GenderType gender, PortraitAttributeType attributeType)
        {
            if (!IsRenderableAttributeType(attributeType))
            {
                // Non-renderable attributes have fixed counts: two genders, and one hair colour
                // per pivot in the shared UI settings.
                return attributeType == PortraitAttributeType.Gender
                           ? 2
                           : Client.Instance.SharedUISettings.AvatarHairColourPivots.Length;
            }

            return AttributeVariationFileCount(gender, attributeType);
        }

        public static Vector2 TargetTextureDimensions
        {
            get
            {
                // Measured once from the male base image and cached; that image is loaded and
                // unloaded only to read its size.
                if (ms_cachedTargetTextureDimensions == Vector2.zero)
                {
                    Texture2D targetTexture = LoadTexture(BaseImageFilename(GenderType.Male));
                    ms_cachedTargetTextureDimensions = new Vector2(targetTexture.width, targetTexture.height);
                    UnloadTexture(targetTexture);
                }

                return ms_cachedTargetTextureDimensions;
            }
        }

        public static RenderTexture CreateRenderTexture(int width, int height, bool mipmap = false)
        {
            // No depth buffer is requested, since portrait layers are only blitted.
            return new RenderTexture(width, height, 0, RenderTextureFormat.Default) { generateMips = mipmap, useMipMap = mipmap };
        }

        public static RenderTexture CreateRenderTexture()
        {
            var dimensions = TargetTextureDimensions;
            return CreateRenderTexture((int)dimensions.x, (int)dimensions.y);
        }

        /// <summary>
        /// Besides the given texture, this destroys every cached attribute material, which all
        /// portraits share; the next render instantiates them again.
        /// </summary>
        public static void Destroy(RenderTexture renderTexture)
        {
            if (renderTexture)
            {
                renderTexture.Release();
                UnityEngine.Object.Destroy(renderTexture);
            }

            foreach (Material mat in m_attributeMaterials.Values)
            {
                UnityEngine.Object.Destroy(mat);
            }

            m_attributeMaterials.Clear();
        }

        public static void RenderPortrait(int[] attributeIndices, RenderTexture targetTextureFinal)
        {
            // Element 0 selects gender: 0 is male and any other value is female. Other elements
            // are indexed by casting PortraitAttributeType, and -1 means the attribute is absent.
            GenderType gender = attributeIndices[0] == 0 ? GenderType.Male : GenderType.Female;
            
            // Layers are composed in a temporary texture of the same size so the final copy can
            // pass through the ClearAlpha material.
            RenderTexture targetTexture = RenderTexture.GetTemporary(targetTextureFinal.width, targetTextureFinal.height);

            // MarkRestoreExpected before each blit declares that drawing onto this texture's
            // existing contents is intended.
            targetTexture.DiscardContents(true, true);
            Graphics.SetRenderTarget(targetTexture);

            var lastAttribute = PortraitAttributeType.Count;
            var renderOrder = GetGenderAttributeRenderOrder(gender);
            bool hasHelmet = attributeIndices[(int)PortraitAttributeType.Helmet] != -1;
            // A male portrait with a helmet never draws hair. A female one drops hair only when
            // the chosen helmet file ends in no_hair, and otherwise gets the special helmet hair.
            bool hideFemaleHair = hasHelmet && (gender == GenderType.Male || HelmetHidesFemaleHair(attributeIndices[(int)PortraitAttributeType.Helmet]));
            foreach (PortraitAttributeType attribute in renderOrder)
            {
                Material attributeMat = LoadAttributeMaterial(attribute);

                // The base image is drawn at the start of the iteration after Background, so it
                // sits above the background and below every other layer; it uses the material of
                // the attribute about to be drawn.
                if (lastAttribute == PortraitAttributeType.Background)
                {
                    string filename = BaseImageFilename(gender);
                    Texture2D baseTexture = LoadTexture(filename);
                    if (baseTexture != null)
                    {
                        targetTexture.MarkRestoreExpected();
                        Graphics.Blit(baseTexture, targetTexture, attributeMat);
                        UnloadTexture(baseTexture);
                    }
                }
                // Set before the index check, so the base image is still drawn when no background
                // is chosen.
                lastAttribute = attribute;

                int index = attributeIndices[(int)attribute];
                if (index < 0) continue;

                Texture2D attributeTexture = null;
                // When a helmet is worn, the chosen hair index is ignored.
                if (hasHelmet && attribute == PortraitAttributeType.HairStyle)
                {
                    if (hideFemaleHair) continue;
                    attributeTexture = LoadTexture(FemaleHelmetHairPath);
                }
                else
                {
                    attributeTexture = LoadTexture(gender, attribute, index);
                }

                if (attributeTexture != null)
                {
                    if (attribute == PortraitAttributeType.HairStyle || attribute == PortraitAttributeType.FacialHair)
                    {
                        // HairColors holds three entries per colour: light, medium and dark.
                        // Colour index 2 reads entries 6, 7 and 8, and pivot 2.
                        int hairColorIndex = attributeIndices[(int)PortraitAttributeType.HairColour];
                        attributeMat.SetColor("_LightColour", HairColors[3 * hairColorIndex]);
                        attributeMat.SetColor("_MediumColour", HairColors[3 * hairColorIndex + 1]);
                        attributeMat.SetColor("_DarkColour", HairColors[3 * hairColorIndex + 2]);
                        attributeMat.SetFloat("_MediumPosition", HairColorPivots[hairColorIndex]);
                    }
                    targetTexture.MarkRestoreExpected();
                    Graphics.Blit(attributeTexture, targetTexture, attributeMat);
                    UnloadTexture(attributeTexture);
                }

                                
            }

            Graphics.SetRenderTarget(targetTextureFinal);
            targetTextureFinal.MarkRestoreExpected();
            // A fresh copy of the ClearAlpha material is made and destroyed for each portrait,
            // apart from the cached attribute materials.
            var  _mat = (Material)UnityEngine.Object.Instantiate(Resources.Load("Avatar/Materials/ClearAlpha", typeof(Material)));
            _mat.SetTexture("_MainTex", targetTexture);
            Graphics.Blit(targetTexture, targetTextureFinal, _mat);
            UnityEngine.Object.Destroy(_mat);
            

            // Released only after the final blit, which reads from it.
            RenderTexture.ReleaseTemporary(targetTexture);
        }

        /// <summary>
        /// Reads the space-separated listing token by token in a fixed order. It starts with a key
        /// and two names, then a pivot count and that many pivots, then a colour count and that
        /// many r g b triples. Two keys with one name each follow, then an entry count, and for
        /// each entry a key, a name count and the names. E.g. "3 0.2 0.5 0.8" yields three pivots.
        /// Numbers use the invariant culture, so a dot is the decimal separator on any locale.
        /// </summary>
        private static void BuildResourcePathDictionary(string text)
        {
            ResourceDictionary.Clear();

            int index = 0;

            string[] words = text.Split(' ');

            ResourceDictionary.Add(words[index++], new List<string> { words[index++], words[index++] });

            HairColorPivots.Clear();

            int pivotCount = int.Parse(words[index++]);

            for (int i = 0; i < pivotCount; ++i)
                HairColorPivots.Add(float.Parse(words[index++], CultureInfo.InvariantCulture));

            HairColors.Clear();

            int colorCount = int.Parse(words[index++]);

            for (int i = 0; i < colorCount; ++i)
            {
                var color = new Color(float.Parse(words[index++], CultureInfo.InvariantCulture), float.Parse(words[index++], CultureInfo.InvariantCulture), float.Parse(words[index++], CultureInfo.InvariantCulture));
                HairColors.Add(color);
            }

            ResourceDictionary.Add(words[index++], new List<string> { words[index++] });
            ResourceDictionary.Add(words[index++], new List<string> { words[index++] });

            int numEntries = int.Parse(words[index++]);

            for (int i = 0; i < numEntries; ++i)
            {
                string dictionaryItemId = words[index++];
                int variations = int.Parse(words[index++]);
                var variationsList = new List<string>();

                for (int v = 0; v < variations; ++v)
                    variationsList.Add(words[index++]);

                ResourceDictionary.Add(dictionaryItemId, variationsList);
            }
        }

        /// <summary>
        /// Zero when the attribute has no folder for this gender, such as facial hair for females.
        /// </summary>
        public static int AttributeVariationFileCount(GenderType gender, PortraitAttributeType attributeType)
        {
            var list = AttributeVariationFilenames(gender, attributeType);
            return (list != null) ? list.Count : 0;
        }

        /// <summary>
        /// Layers later in the list draw over earlier ones. Females have no facial hair layer and
        /// draw clothes after hair, while males draw clothes beneath the face.
        /// </summary>
        private static IEnumerable<PortraitAttributeType> GetGenderAttributeRenderOrder(GenderType gender)
        {
            if (gender == GenderType.Male)
            {
                return new List<PortraitAttributeType>
                {
                    PortraitAttributeType.Background,
                    PortraitAttributeType.Clothes,
                    PortraitAttributeType.Face,
                    PortraitAttributeType.FacialHair,
                    PortraitAttributeType.HairStyle,
                    PortraitAttributeType.Helmet
                };
            }
            return new List<PortraitAttributeType>
            {
                PortraitAttributeType.Background,
                PortraitAttributeType.Face,
                PortraitAttributeType.HairStyle,
                PortraitAttributeType.Clothes,
                PortraitAttributeType.Helmet
            };
        }

        private static string BaseImageFilename(GenderType gender, bool fullPath=true)
        {
            // The first name listed for the gender's Base folder is the base image; returns null
            // when the listing has no such folder.
            var basePath = BaseFolder + ((gender == GenderType.Male) ? "POR_Male/Base/" : "POR_Female/Base/");
            if (ResourceDictionary.ContainsKey(basePath))
            {
                string filename = ResourceDictionary[basePath][0];
                return fullPath ? (basePath + filename) : filename;
            }
            return null;
        }
        
        private static bool HelmetHidesFemaleHair(int helmetIndex)
        {
            if (helmetIndex >= 0)
            {
                var list = AttributeVariationFilenames(GenderType.Female, PortraitAttributeType.Helmet);
                if (list != null)
                {
                    // An index past the end is clamped to the last helmet file, as in LoadTexture.
                    string filename = list[Mathf.Min(list.Count - 1, helmetIndex)];
                    return filename.EndsWith("no_hair.png") || filename.EndsWith("no_hair.tga");
                }
            }
            return false;
        }

        private static Texture2D LoadTexture(GenderType gender, PortraitAttributeType attribute, int index)
        {
            if (index >= 0)
            {
                var list = AttributeVariationFilenames(gender, attribute);
                if (list != null)
                {
                    // Clamps large indices to the last file, e.g. index 7 with 4 files loads file
                    // 3.
                    string filename = list[Mathf.Min(list.Count - 1, index)];
                    return LoadTexture(filename);
                }
            }
            return null;
        }

        private static Texture2D LoadTexture(string filename)
        {
            filename = ProjectPathToResourcePath(filename);
            return Resources.Load<Texture2D>(filename);
        }

        private static void UnloadTexture(Texture2D texture)
        {
            // Textures are unloaded right after each blit, so every render loads them from
            // Resources again.
            Resources.UnloadAsset(texture);
        }

        /// <summary>
        /// One instantiated material per attribute type, shared by all portraits until Destroy
        /// clears the cache.
        /// </summary>
        private static readonly Dictionary<PortraitAttributeType, Material> m_attributeMaterials =
            new Dictionary<PortraitAttributeType, Material>();

        private static Material LoadAttributeMaterial(PortraitAttributeType attributeType)
        {
            if (m_attributeMaterials.ContainsKey(attributeType))
            {
                return m_attributeMaterials[attributeType];
            }

            // Hair and beard use the hair material, whose colour properties RenderPortrait sets
            // before each blit; because the instance is shared, those values carry over to the
            // next portrait.
            if (attributeType == PortraitAttributeType.HairStyle || attributeType == PortraitAttributeType.FacialHair)
            {
                var hairMat = (Material) UnityEngine.Object.Instantiate(Resources.Load("Avatar/Materials/HairMaterial", typeof (Material)));
                m_attributeMaterials.Add(attributeType, hairMat);
                return hairMat;
            }
            else
            {
                var attrMat = (Material)UnityEngine.Object.Instantiate(Resources.Load("Avatar/Materials/AttributeMaterial", typeof(Material)));
                m_attributeMaterials.Add(attributeType, attrMat);
                return attrMat;
            }
        }

        /// <summary>
        /// Filled first from the shared UI settings, then replaced from the texture listing.
        /// </summary>
        private static readonly List<Color> HairColors = new List<Color>();
        private static readonly List<float> HairColorPivots = new List<float>();
        
        private static List<string> AttributeVariationFilenames(GenderType gender, PortraitAttributeType attributeType, bool fullPaths=true)
        {
            string folderName = AttributeFolderName(gender, attributeType);
            if (string.IsNullOrEmpty(folderName))
                return null;

            // Background folders are shared by both genders; other attributes live under POR_Male/
            // or POR_Female/. E.g. female HairStyle gives
            // Assets/Resources/Avatar/POR_Female/Hair/.
            string folderPath = BaseFolder + ((attributeType != PortraitAttributeType.Background) ? ((gender == GenderType.Male) ? "POR_Male/" : "POR_Female/") : string.Empty) + folderName + "/";

            var variations = new List<string>();
            // A folder missing from the listing gives an empty list, not null; null is returned
            // only when the attribute has no folder name.
            if (ResourceDictionary.ContainsKey(folderPath))
            {
                foreach (string str in ResourceDictionary[folderPath])
                {
                    // Entries starting with the helmet hair name are kept out of the selectable
                    // variations.
                    if (!str.StartsWith(FemaleHelmetHairFilename))
                    {
                        variations.Add(fullPaths ? (folderPath + str) : str);
                    }
                }

                return variations;
            }
            return variations;
        }

        private static string AttributePath(GenderType gender, PortraitAttributeType attributeType)
        {
            string folderName = AttributeFolderName(gender, attributeType);
            if (string.IsNullOrEmpty(folderName))
                return null;

            return BaseFolder + ((attributeType != PortraitAttributeType.Background) ? ((gender == GenderType.Male) ? "POR_Male/" :  "POR_Female/") : string.Empty) + folderName + "/";
        }

        /// <summary>
        /// An empty result means the attribute has no textures for this gender; callers treat empty
        /// and null alike.
        /// </summary>
        private static string AttributeFolderName(GenderType gender, PortraitAttributeType attributeType)
        {
            switch (attributeType)
            {
                case PortraitAttributeType.Gender: return string.Empty; // unused
                case PortraitAttributeType.HairStyle: return "Hair";
                case PortraitAttributeType.HairColour: return string.Empty; // unused
                case PortraitAttributeType.Face: return "Face";
                case PortraitAttributeType.Helmet: return "Hat";
                case PortraitAttributeType.FacialHair: return gender == GenderType.Male ? "Beard" : string.Empty;
                case PortraitAttributeType.Clothes: return "Clothes";
                case PortraitAttributeType.Background: return "POR_backgrounds";
                default: return null;
            }
        }

        /// <summary>
        /// Resources.Load needs a path relative to a Resources folder and without an extension, so
        /// Assets/Resources/Avatar/POR_Male/Face/f1.png becomes Avatar/POR_Male/Face/f1. Both .png
        /// and .tga are four characters long, so one length serves both.
        /// </summary>
        private static string ProjectPathToResourcePath(string filename)
        {
            if(filename.StartsWith("Assets/Resources/"))
                filename = filename.Substring("Assets/Resources/".Length, filename.Length - "Assets/Resources/".Length);
            if (filename.EndsWith(".png") || filename.EndsWith(".tga"))
                    filename = filename.Substring(0, filename.Length - ".png".Length);
            return filename;
        }
    }
}
