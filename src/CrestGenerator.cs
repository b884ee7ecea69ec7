/*
 * Builds crest and realm flag images by compositing background and emblem textures with palette
 * colours into render textures. A static constructor parses a text asset that lists crest texture
 * files per folder into ResourceDictionary. Lookups by attribute type then turn an index into a
 * project path, trim it to a Resources path and load the texture. Attribute arrays are read by
 * position: 0 background, 1 primary colour, 2 secondary colour, 3 emblem. RenderCrest keeps one
 * CrestLayout instance in static state and reuses it while the preview type stays the same;
 * RenderFlag needs that instance after its own RenderCrest call, and Destroy tears it down.
 */
using KingdomsClient;
using UnityEngine;

public static class CrestGenerator
{
    /// <summary>
    /// Project-relative root for the folder keys in ResourceDictionary; AttributeVariationFilenames
    /// appends the attribute folder name and a slash, giving for example
    /// Assets/Resources/Crest/Emblem/.
    /// </summary>
    const string BaseFolder = "Assets/Resources/Crest/";
    /// <summary>
    /// Shared settings holding crest colours, colour rules and layout prefabs; it is set only in
    /// play mode, so every member that reads it needs play mode.
    /// </summary>
    static readonly ClientSharedUISetup m_uiSettings;

    /// <summary>
    /// Zero means not yet measured; TargetTextureDimensions fills it once from the first background
    /// texture.
    /// </summary>
    static Vector2 ms_cachedTargetTextureDimensions;
    /// <summary>
    /// Single layout instance shared by RenderCrest, RenderFlag and Destroy; it is null until the
    /// first RenderCrest call.
    /// </summary>
    static CrestLayout ms_layout;
    /// <summary>
    /// Preview type the current ms_layout was made for; the next RenderCrest compares against it to
    /// decide whether to rebuild.
    /// </summary>
    static CrestPreviewType ms_previewType;

    static CrestGenerator()
    {
        // Client.Instance is read only when the game runs, so edit-mode use of the class still
        // gets the resource dictionary below.
        if (Application.isPlaying)
        {
            m_uiSettings = Client.Instance.SharedUISettings;
        }

        // Runs in both modes so that every filename lookup can use ResourceDictionary; the
        // CrestTextureDictionary text asset must exist under a Resources folder.
        BuildResourcePathDictionary(Resources.Load<TextAsset>("CrestTextureDictionary").text);
    }

    public static int CrestColourCount
    {
        get { return m_uiSettings.CrestColours.Length; }
    }

    public static RenderTexture CreateRenderTexture(int width, int height, bool mipmaps = false)
    {
        // Depth 0 means no depth buffer; generateMips and useMipMap follow the same flag, so mip
        // levels are allocated and generated together.
        return new RenderTexture(
            width: width,
            height: height,
            depth: 0,
            format: RenderTextureFormat.ARGB32)
        {
            generateMips = mipmaps,
            useMipMap = mipmaps
        };
    }

    public static RenderTexture CreateRenderTexture()
    {
        // Sized from the first background texture, so a 256x256 background yields a 256x256
        // target.
        Vector2 dims = TargetTextureDimensions;
        return CreateRenderTexture((int)dims.x, (int)dims.y, false);
    }

    public static void Destroy(RenderTexture renderTexture)
    {
        // Unity's implicit bool skips null or already destroyed textures; Release frees the GPU
        // surface before the object itself is destroyed.
        if (renderTexture)
        {
            renderTexture.Release();
            Object.Destroy(renderTexture);
        }

        // Also tears down the shared layout, so the next RenderCrest instantiates a fresh one from
        // the prefab.
        if (ms_layout != null)
        {
            ms_layout.Destroy();
            Object.Destroy(ms_layout);
            ms_layout = null;
        }
    }

    public static Color PrimaryColour(int[] attributeIndices)
    {
        // Index 1 of the attribute array picks the primary colour; it must be below
        // CrestColourCount.
        int index = attributeIndices[1];
        return m_uiSettings.CrestColours[index];
    }

    public static Color SecondaryColour(int[] attributeIndices)
    {
        // Index 2 picks the secondary colour from the same palette.
        int index = attributeIndices[2];
        return m_uiSettings.CrestColours[index];
    }

    public static Color PrimarySoldierColour(int[] attributeIndices)
    {
        // Uses the primary colour index but reads CrestMenColours, so that array needs an entry
        // for every primary index used.
        int index = attributeIndices[1];
        return m_uiSettings.CrestMenColours[index];
    }

    public static Vector2 RandomIndexColorsBasedOn(int indexBaseColour)
    {
        // Returns the CrestRandomColours entry for the given base colour index; its two components
        // are not interpreted here.
        return m_uiSettings.CrestRandomColours[indexBaseColour];
    }

    public static void RenderCrest(CrestPreviewType previewType, int[] attributeIndices, RenderTexture targetTexture, bool usingBackground = true)
    {
        // Reset render target.
        targetTexture.DiscardContents(true, true);
        Graphics.SetRenderTarget(targetTexture);

        // Create layout.
        if (ms_layout != null && ms_previewType != previewType)
        {
            // Clearing the reference makes the next block instantiate the prefab that matches the
            // new preview type.
            ms_layout.Destroy();
            ms_layout = null;
        }

        if (ms_layout == null)
        {
            // CrestLayouts is indexed by the CrestPreviewType value, so the prefab array order
            // must follow the enum order.
            ms_layout = Object.Instantiate(m_uiSettings.CrestLayouts[(int)previewType]).GetComponent<CrestLayout>();
        }

        // Create emblem and background textures.
        int indexEmblem = attributeIndices[3];
        // A negative emblem index means no emblem, and null is passed to the layout; the
        // background at index 0 is always loaded.
        Texture2D emblem = indexEmblem >= 0 ? LoadTexture(CrestAttributeType.Emblem, attributeIndices[3]) : null;
        Texture2D background = LoadTexture(CrestAttributeType.Background, attributeIndices[0]);

        // Composite.
        ms_layout.CreateComposite(targetTexture, attributeIndices, background, emblem, usingBackground);

        // Recorded after compositing so the next call can tell whether ms_layout still matches.
        ms_previewType = previewType;
    }

    public static void RenderFlag(int[] originalAttributeIndices)
    {
        // Create temp attribute list so that the flag colors can be changed by the crest composite panel without affecting the system colors.
        var attributeIndices = (int[])originalAttributeIndices.Clone();
        ClientRealmSetup setup = ClientRealm.RealmSettings;

        // The flag material's main texture is the final output and is cast to RenderTexture, so
        // that material must hold one there; its size also sets the size of the temporary pass.
        RenderTexture resultTexture = (RenderTexture)setup.CrestFlagsMaterial.GetTexture("_MainTex");
        var renderPass = new RenderTexture(resultTexture.width, resultTexture.height, 0, RenderTextureFormat.ARGB32)
        {
            name = "RT Flag Temp"
        };
        // Renders the crest as a banner without background into the temporary texture; this also
        // creates or reuses ms_layout, which CreateRealmFlag below depends on.
        RenderCrest(CrestPreviewType.Banner, attributeIndices, renderPass, false);

        // When attribute 0 is 0, the clone's secondary colour becomes the primary one, so [0, 4,
        // 9, 2] becomes [0, 4, 4, 2]; only the copy changes, never the caller's array.
        bool noEmblem = attributeIndices[0] == 0;
        if (noEmblem)
        {
            attributeIndices[2] = attributeIndices[1];
        }

        // A per-call material copy lets the layout set properties without altering the shared
        // composite material, and it is destroyed after use.
        var flagMaterial = Object.Instantiate(setup.CrestFlagsCompositeMaterial);
        ms_layout.CreateRealmFlag(flagMaterial, resultTexture, attributeIndices, renderPass);

        // Only the copy and the temporary texture are released; resultTexture stays alive because
        // it belongs to the flag material.
        Object.Destroy(flagMaterial);
        renderPass.Release();
        Object.Destroy(renderPass);
    }

    static Vector2 TargetTextureDimensions
    {
        get
        {
            // Loading once behind the zero check avoids reading a texture on every call.
            if (ms_cachedTargetTextureDimensions == Vector2.zero)
            {
                Texture2D background = LoadTexture(CrestAttributeType.Background, 0);
                ms_cachedTargetTextureDimensions = new Vector2(background.width, background.height);
                // The background is needed only for its size, so it is unloaded right away.
                UnloadTexture(background);
            }
            return ms_cachedTargetTextureDimensions;
        }
    }

    static Texture2D LoadTexture(CrestAttributeType attribute, int index)
    {
        // Negative indices return null, which is how an emblem index below zero means no emblem.
        if (index >= 0)
        {
            var filenames = AttributeVariationFilenames(attribute);
            if (filenames != null)
            {
                // Indices past the end clamp to the last file, so with 5 files index 9 loads file
                // 4.
                string filename = filenames[Mathf.Min(filenames.Count - 1, index)];
                return LoadTexture(filename);
            }
        }

        return null;
    }

    static Texture2D LoadTexture(string filename)
    {
        // Resources.Load takes a path relative to a Resources folder, without the extension.
        filename = ProjectPathToResourcePath(filename);
        return Resources.Load<Texture2D>(filename);
    }

    static void UnloadTexture(Texture2D texture)
    {
        Resources.UnloadAsset(texture);
    }

    static string ProjectPathToResourcePath(string filename)
    {
        if (filename.StartsWith("Assets/Resources/"))
        {
            // For example, Assets/Resources/Crest/Emblem/a.png becomes Crest/Emblem/a.png at this
            // step.
            filename = filename.Substring("Assets/Resources/".Length, filename.Length - "Assets/Resources/".Length);
        }

        if (filename.EndsWith(".png") || filename.EndsWith(".tga"))
        {
            // Both extensions are four characters long, so removing the length of .png also strips
            // .tga; Crest/Emblem/a.tga becomes Crest/Emblem/a.
            filename = filename.Substring(0, filename.Length - ".png".Length);
        }

        return filename;
    }

    public static int AttributeVariationCount(CrestAttributeType attributeType)
    {
        switch (attributeType)
        {
            case CrestAttributeType.Background:
            case CrestAttributeType.Emblem:
                // Texture attributes count their dictionary entries; a folder missing from the
                // dictionary gives an empty list and so 0.
                var filenames = AttributeVariationFilenames(attributeType);
                return filenames != null ? filenames.Count : 0;
            case CrestAttributeType.PrimaryColour:
            case CrestAttributeType.SecondaryColour:
            case CrestAttributeType.EmblemColour:
                // All three colour attributes share one palette, so they report the same count.
                return m_uiSettings.CrestColours.Length;
            case CrestAttributeType.Layout:
                // Layout choices are the emblem configurations of the Normal preview prefab only;
                // other preview types are not consulted.
                return m_uiSettings.CrestLayouts[(int)CrestPreviewType.Normal].GetComponent<CrestLayout>().EmblemConfigs.Length;
        }

        // Any other attribute type has no variations.
        return 0;
    }

    static System.Collections.Generic.List<string> AttributeVariationFilenames(CrestAttributeType attributeType, bool fullPaths = true, bool ignoreResourceDictionary = false)
    {
        // Only Background and Emblem map to folders; every other type returns null here.
        string attributePath = AttributeFolderName(attributeType);
        if (string.IsNullOrEmpty(attributePath))
        {
            return null;
        }
        string folderPath = BaseFolder + attributePath + "/";

        var paths = new System.Collections.Generic.List<string>();

        // With ignoreResourceDictionary true, or for a folder not in the dictionary, the result is
        // an empty list rather than null.
        if (!ignoreResourceDictionary && ResourceDictionary.ContainsKey(folderPath))
        {
            foreach (string entry in ResourceDictionary[folderPath])
            {
                // With fullPaths, entry a.png becomes Assets/Resources/Crest/Emblem/a.png, which
                // ProjectPathToResourcePath later trims.
                paths.Add(fullPaths ? folderPath + entry : entry);
            }

            return paths;
        }

        return paths;
    }

    public static bool IsallowedColourCombo(int colourIndex1, int colourIndex2)
    {
        return m_uiSettings.IsallowedColourCombo(colourIndex1, colourIndex2);
    }

    static string AttributePath(CrestAttributeType attributeType)
    {
        // Builds the same folder path as AttributeVariationFilenames, or returns null for types
        // without a folder.
        string attributePath = AttributeFolderName(attributeType);
        if (string.IsNullOrEmpty(attributePath))
        {
            return null;
        }
        string folderPath = BaseFolder + attributePath + "/";
        return folderPath;
    }

    /// <summary>
    /// Maps a folder path with a trailing slash to its file entries in listed order; it is filled
    /// by the static constructor.
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> ResourceDictionary =
        new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();

    static void BuildResourcePathDictionary(string text)
    {
        // Cleared first so that a repeated build replaces entries instead of adding them, since
        // Add throws on a duplicate key.
        ResourceDictionary.Clear();
        int index = 0;
        // The text is space-separated tokens: a folder count, then for each folder its path, an
        // entry count and the entries, so paths and names cannot contain spaces and a malformed
        // count makes int.Parse throw.
        string[] items = text.Split(' ');
        int countOfFolders = int.Parse(items[index++]);
        for (int f = 0; f < countOfFolders; f++)
        {
            string folderPath = items[index++];
            int resourceCount = int.Parse(items[index++]);
            var resources = new System.Collections.Generic.List<string>();
            for (int n = 0; n < resourceCount; n++)
            {
                resources.Add(items[index++]);
            }
            ResourceDictionary.Add(folderPath, resources);
        }
        // After the counted folders, one more path, count and entries are always read: in 1 A/ 2 x
        // y B/ 1 z, the loop takes A/ with x and y and this step takes B/ with z, so the text must
        // hold one folder more than its count.
        string lastPath = items[index++];
        int lastCount = int.Parse(items[index++]);
        var lastResources = new System.Collections.Generic.List<string>();
        for (int l = 0; l < lastCount; l++)
        {
            lastResources.Add(items[index++]);
        }
        ResourceDictionary.Add(lastPath, lastResources);
    }

    static string AttributeFolderName(CrestAttributeType attributeType)
    {
        switch (attributeType)
        {
            case CrestAttributeType.Background:
                return "Background";
            case CrestAttributeType.Emblem:
                return "Emblem";
            default:
                return string.Empty;
        }
    }
}
