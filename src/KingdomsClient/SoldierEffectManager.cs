using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Runs the soldiers' short-lived effects: the icons that pop up over soldiers and banners
    /// (copies of the templates in the UI's IconsGroup) and the fresnel glow of a soldier using a
    /// power or a skill.
    /// </summary>
    public class SoldierEffectManager
    {
        /// <summary>
        /// Seconds the fresnel glow takes to fade out.
        /// </summary>
        private const float FresnelTime = 1.0f;
        /// <summary>
        /// Seconds a taunt icon blinks before it stays.
        /// </summary>
        private const float ExclamationBlinkTime = 2.0f;
        /// <summary>
        /// The banner icon rises higher than the soldiers' ones.
        /// </summary>
        private const float BannerIconScale = 2.0f;

        private class FresnelEffect
        {
            public GameObject SoldierObject;
            public SoldierView Soldier;
            public SkinnedMeshRenderer[] Renderers;
            public Color Colour;
            public float Time;
        }

        private readonly GameObject m_iconsGroup;
        private readonly GameObject m_warcryIcon;
        private readonly GameObject m_warcryBannerIcon;
        private readonly GameObject m_exclamationIcon;
        private readonly List<SoldierPipEffect> m_pipEffects = new List<SoldierPipEffect>();
        private readonly List<FresnelEffect> m_fresnelEffects = new List<FresnelEffect>();

        public SoldierEffectManager()
        {
            Transform iconsGroup = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "IconsGroup");
            m_iconsGroup = iconsGroup.gameObject;
            m_warcryIcon = TransformHelpers.FindIncludingInactive(iconsGroup, "Warcry").gameObject;
            m_warcryBannerIcon = TransformHelpers.FindIncludingInactive(iconsGroup, "WarcryBanner").gameObject;
            m_exclamationIcon = TransformHelpers.FindIncludingInactive(iconsGroup, "Exclamation").gameObject;

            // The templates themselves are never shown; each effect shows its own copy.
            NGUITools.SetActive(m_warcryIcon, false);
            NGUITools.SetActive(m_warcryBannerIcon, false);
            NGUITools.SetActive(m_exclamationIcon, false);
            NGUITools.SetActive(m_iconsGroup, true);
        }

        /// <summary>
        /// Over a fleeing soldier, until the effect is finished.
        /// </summary>
        public SoldierPipEffect AddWarcry(GameObject soldierObject)
        {
            return AddPipEffect(new SoldierPipEffect(soldierObject, m_warcryIcon, true));
        }

        /// <summary>
        /// Over a taunted soldier: blinks at first, then stays until the effect is finished.
        /// </summary>
        public SoldierPipEffect AddExclamation(GameObject soldierObject)
        {
            return AddPipEffect(new SoldierPipEffect(soldierObject, m_exclamationIcon, true, ExclamationBlinkTime));
        }

        /// <summary>
        /// Over the banner of a frightened unit, until the unit destroys it.
        /// </summary>
        public SoldierPipEffect AddWarcry2Banner(GameObject bannerObject)
        {
            return AddPipEffect(new SoldierPipEffect(bannerObject, m_warcryBannerIcon, true, 0.0f, BannerIconScale));
        }

        /// <summary>
        /// Makes the soldier glow in the colour, fading out. A soldier already glowing starts
        /// again in the new colour; a burning soldier keeps his fire.
        /// </summary>
        public void AddFresnel(GameObject soldierObject, SoldierView soldier, Color colour)
        {
            if (soldier.IsOnFire)
            {
                return;
            }

            FresnelEffect effect = m_fresnelEffects.Find(e => e.Soldier == soldier);
            if (effect == null)
            {
                effect = new FresnelEffect
                {
                    SoldierObject = soldierObject,
                    Soldier = soldier,
                    // The same renderers, in the same order, as the soldier's own material slots.
                    Renderers = soldierObject.GetComponentsInChildren<SkinnedMeshRenderer>()
                };
                m_fresnelEffects.Add(effect);
                for (int i = 0; i < effect.Renderers.Length; i++)
                {
                    effect.Renderers[i].material = soldier.GetMaterialFresnel(i);
                }
            }
            effect.Colour = colour;
            effect.Time = 0.0f;
        }

        public void Update()
        {
            m_pipEffects.RemoveAll(pipEffect => !pipEffect.Update());

            for (int index = m_fresnelEffects.Count - 1; index >= 0; index--)
            {
                FresnelEffect effect = m_fresnelEffects[index];
                effect.Time += Time.deltaTime;
                // A soldier that caught fire, or was destroyed, meanwhile loses his glow.
                if (effect.Time >= FresnelTime || effect.Soldier.IsOnFire || effect.SoldierObject == null)
                {
                    EndFresnel(effect);
                    m_fresnelEffects.RemoveAt(index);
                    continue;
                }
                Color colour = effect.Colour * (1.0f - effect.Time / FresnelTime);
                for (int i = 0; i < effect.Renderers.Length; i++)
                {
                    effect.Renderers[i].material.SetColor("_FresnelColor", colour);
                }
            }
        }

        /// <summary>
        /// Ends every effect at once: the icons go and the soldiers lose their glow.
        /// </summary>
        public void Clear()
        {
            foreach (SoldierPipEffect pipEffect in m_pipEffects)
            {
                pipEffect.Destroy();
            }
            m_pipEffects.Clear();

            foreach (FresnelEffect effect in m_fresnelEffects)
            {
                EndFresnel(effect);
            }
            m_fresnelEffects.Clear();
        }

        /// <summary>
        /// Hides all the icons, for the end of the battle; the glows go on.
        /// </summary>
        public void DisableIconsGroup()
        {
            NGUITools.SetActive(m_iconsGroup, false);
        }

        private SoldierPipEffect AddPipEffect(SoldierPipEffect pipEffect)
        {
            m_pipEffects.Add(pipEffect);
            return pipEffect;
        }

        private static void EndFresnel(FresnelEffect effect)
        {
            if (effect.SoldierObject == null || effect.Soldier.IsOnFire)
            {
                return;
            }
            for (int i = 0; i < effect.Renderers.Length; i++)
            {
                effect.Renderers[i].material = effect.Soldier.GetMaterialSource(i);
            }
        }
    }
}
