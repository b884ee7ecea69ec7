using KingdomsClient;
using UnityEngine;

/// <summary>
/// Lays out one crest shape (banner, shield...): it composites the background pattern in the
/// crest's two colours and the emblem, placed by the chosen emblem config, into a render texture.
/// One instance is made from its prefab and cached by CrestGenerator.
/// </summary>
public class CrestLayout : MonoBehaviour
{
    /// <summary>
    /// Material the passes are drawn with; an instance is made on first use.
    /// </summary>
    public Material CompositeMaterial;

    /// <summary>
    /// Outline of the shape; outside it the crest is transparent.
    /// </summary>
    public Texture ShapeMask;

    /// <summary>
    /// Emblem placements, chosen by the crest's layout attribute.
    /// </summary>
    public EmblemConfig[] EmblemConfigs;

    Material m_material;

    /// <summary>
    /// Attribute layout as in CrestConfig.ConfigIndex. Without usingBackground only the emblem is
    /// drawn over a clear texture. A layout index outside EmblemConfigs is clamped.
    /// </summary>
    public void CreateComposite(RenderTexture targetTexture, int[] attributeIndices, Texture2D background, Texture2D emblem, bool usingBackground)
    {
        if (m_material == null)
        {
            m_material = Object.Instantiate(CompositeMaterial);
        }

        m_material.SetTexture("_MaskTex", ShapeMask);
        m_material.SetColor("_PrimaryColour", CrestGenerator.PrimaryColour(attributeIndices));
        m_material.SetColor("_SecondaryColour", CrestGenerator.SecondaryColour(attributeIndices));
        m_material.SetFloat("_UseBackground", usingBackground ? 1f : 0f);
        m_material.SetFloat("_EmblemScale", 0f);
        Graphics.Blit(background, targetTexture, m_material);

        if (emblem != null && EmblemConfigs != null && EmblemConfigs.Length > 0)
        {
            EmblemConfig config = EmblemConfigs[Mathf.Clamp(attributeIndices[(int)CrestConfig.ConfigIndex.FRAME], 0, EmblemConfigs.Length - 1)];
            m_material.SetColor("_EmblemColour", Client.Instance.SharedUISettings.CrestColours[attributeIndices[(int)CrestConfig.ConfigIndex.SYMBOL_BACKGROUND_COLOUR]]);
            // One emblem is drawn in each cell of the config's grid.
            for (int i = 0; i < config.Scales.Length; ++i)
            {
                m_material.SetFloat("_EmblemX", config.Positions[i].x);
                m_material.SetFloat("_EmblemY", config.Positions[i].y);
                m_material.SetFloat("_EmblemScale", config.Scales[i]);
                Graphics.Blit(emblem, targetTexture, m_material);
            }
        }
    }

    /// <summary>
    /// Draws the banner render into the realm flags' texture with the flag composite material, in
    /// the crest's primary and secondary colours.
    /// </summary>
    public void CreateRealmFlag(Material flagMaterial, RenderTexture resultTexture, int[] attributeIndices, RenderTexture bannerTexture)
    {
        flagMaterial.SetTexture("_MainTex", bannerTexture);
        flagMaterial.SetColor("_PrimaryColour", CrestGenerator.PrimaryColour(attributeIndices));
        flagMaterial.SetColor("_SecondaryColour", CrestGenerator.SecondaryColour(attributeIndices));
        Graphics.Blit(bannerTexture, resultTexture, flagMaterial);
    }

    /// <summary>
    /// Releases the material instance; the layout object itself is destroyed by its owner.
    /// </summary>
    public void Destroy()
    {
        if (m_material != null)
        {
            Object.Destroy(m_material);
            m_material = null;
        }
    }
}
