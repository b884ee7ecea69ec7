/*
 * Shows a floating icon that rises above a soldier object in screen space, fades in, can hold and
 * blink, then fades out and destroys itself. It also offers one animation-state interface with two
 * backends. SoldierPipEffect clones a prefab next to the original and reprojects it on each Update
 * call. The caller must keep calling Update until it returns false. SoldierAnimState's properties
 * are stored as plain values by SoldierAnimSpriteState and forwarded to a Unity AnimationState by
 * SoldierAnimLegacyState.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// 士兵演出時に使用するパーティクルアイコンを管理するクラス
    /// </summary>
    public class SoldierPipEffect
    {
        /// <summary>
        /// The clone that is moved and faded; m_prefab is kept only for its base local scale, which
        /// Update multiplies by the projected scale.
        /// </summary>
        private readonly GameObject m_iconSprite;
        private readonly GameObject m_prefab;
        private readonly GameObject m_refLink;
        /// <summary>
        /// While true, Update holds the timer at 0.5, the top of the rise, until Finish clears it.
        /// </summary>
        private bool m_wait;
        /// <summary>
        /// Progress from 0 to 1: 0 to 0.5 is the rise and fade-in, 0.5 to 1 the fade-out. It grows
        /// by half of deltaTime, so a run with no hold lasts about two seconds.
        /// </summary>
        private float m_time;
        private float m_waitTime;
        /// <summary>
        /// The constructor always overwrites this 2 with blinktime, which defaults to 0, so
        /// blinking needs a positive argument.
        /// </summary>
        private float m_blinkTime = 2f;
        /// <summary>
        /// Rise distance in world units, e.g. three children and scale 1 give 1.75 * 1.5 = 2.625.
        /// </summary>
        private float m_height;
        /// <summary>
        /// Only the UITexture branch of Update multiplies this into the colour.
        /// </summary>
        private float m_alpha = 1.0f;

        public SoldierPipEffect(GameObject refLink, GameObject prefab, bool wait = false, float blinktime = 0, float scale = 1.0f)
        {
            var sourceTrans = prefab.transform;
            var iconTrans = UnityEngine.Object.Instantiate(prefab).transform;
            // Parenting the clone under the prefab's parent keeps it in the same UI hierarchy, and
            // its scale is copied from there.
            iconTrans.parent = sourceTrans.parent;
            iconTrans.localScale = sourceTrans.localScale;

            m_wait = wait;
            m_blinkTime = blinktime;
            m_prefab = prefab;
            m_iconSprite = iconTrans.gameObject;
            m_refLink = refLink;
            m_height = 1.75f * (m_refLink.transform.childCount == 3 ? 1.5f : 1f) * scale;
        
            // Starting position one unit above the reference; Update recomputes the position on
            // the next call.
            Vector3 pos = NGUIHelpers.WorldToScreenPosition(m_refLink.transform.position + Vector3.up, false);
            pos.z = 0;
            iconTrans.localPosition = pos;
            m_iconSprite.SetActive(true);
        }

        /// <summary>
        /// 演出終了時に呼ぶ
        /// </summary>
        public void Finish(bool fadeOut = true)
        {
            // Clearing the hold lets the timer pass 0.5 on the next Update.
            m_wait = false;
            if (fadeOut == false)
            {
                // With m_time at 1, the next Update draws one frame at fade input 0 and then
                // destroys the icon.
                m_time = 1f;
            }
        }

        public void SetActive(bool active)
        {
            NGUITools.SetActive(m_iconSprite, active);
        }

        /// <summary>
        /// アルファ値を指定する
        /// </summary>
        public void SetAlpha(float alpha)
        {
            m_alpha = alpha;
        }

        /// <summary>
        /// Once the object is gone, Update's null check makes it return false.
        /// </summary>
        public void Destroy(float time = 0)
        {
            UnityEngine.Object.Destroy(m_iconSprite, time);
        }

        public bool Update()
        {
            // A destroyed Unity object compares equal to null, so this also catches destruction by
            // Destroy or by the timer.
            if (m_iconSprite == null) {
                return false;
            }

            Vector3 pos = Vector3.zero;
            Vector3 v = Vector3.up * m_height;
            var sprite = m_iconSprite.GetComponent<UISprite>();
            if (sprite != null) {
                // The alpha easing input is m_time * 5, which reaches 1 at m_time 0.2. The height
                // input is m_time * 2, which reaches 1 at 0.5.
                if (m_time < 0.5f) {
                    sprite.color = new Color(1f, 1f, 1f, Easing.Function(Easing.Equation.SinIn, m_time * 5f, 0f, 1f, 1f));
                    pos = m_refLink.transform.position + Vector3.up * 0.5f + v * Easing.Function(Easing.Equation.BackOut, m_time * 2f, 0f, 1f, 1f);
                } else {
                    // t falls from 1 to 0 as m_time goes from 0.5 to 1; e.g. m_time 0.75 gives t
                    // 0.5. The height offset stays between 0.75 and 1 of v.
                    float t = 1f - (m_time - 0.5f) * 2f;
                    sprite.color = new Color(1f, 1f, 1f, Easing.Function(Easing.Equation.ExpOut, t, 0f, 1f, 1f));
                    pos = m_refLink.transform.position + Vector3.up * 0.5f + v * 0.75f + v * 0.25f * Easing.Function(Easing.Equation.ExpOut, t, 0f, 1f, 1f);
                }
            } else {
                // Same curves as the sprite branch, with the alpha scaled by m_alpha.
                var texture = m_iconSprite.GetComponent<UITexture>();
                if (m_time < 0.5f) {
                    texture.color = new Color(1f, 1f, 1f, Easing.Function(Easing.Equation.SinIn, m_time * 5f, 0f, 1f, 1f) * m_alpha);
                    pos = m_refLink.transform.position + Vector3.up * 0.5f + v * Easing.Function(Easing.Equation.BackOut, m_time * 2f, 0f, 1f, 1f);
                } else {
                    float t = 1f - (m_time - 0.5f) * 2f;
                    texture.color = new Color(1f, 1f, 1f, Easing.Function(Easing.Equation.ExpOut, t, 0f, 1f, 1f) * m_alpha);
                    pos = m_refLink.transform.position + Vector3.up * 0.5f + v * 0.75f + v * 0.25f * Easing.Function(Easing.Equation.ExpOut, t, 0f, 1f, 1f);
                }
            }

            Vector3 worldPos = NGUIHelpers.WorldToScreenPosition(pos, false);
            // Screen distance spanned by 0.0125 world units along the camera's right axis, so the
            // icon shrinks as it moves away from the camera.
            float scale = Vector3.Distance(worldPos, NGUIHelpers.WorldToScreenPosition(pos + Camera.main.transform.right * 0.0125f, false));
            m_iconSprite.transform.localScale = m_prefab.transform.localScale * scale;

            // Hidden when the point projects behind the camera.
            m_iconSprite.SetActive(worldPos.z > 0f);
            m_iconSprite.transform.localPosition = worldPos;
            m_time += Time.deltaTime * 0.5f;
            // During the hold the blink check below can override the visibility set above. Each
            // fifth of a second with an odd index hides the icon, e.g. m_waitTime 0.25 gives 1 and
            // hides it, while 0.45 gives 2 and shows it. Once m_blinkTime has passed, the icon
            // stays visible.
            if (m_wait && m_time > 0.5f) {
                m_time = 0.5f;
                m_waitTime += Time.deltaTime;
                if (m_waitTime < m_blinkTime) {
                    if (((int)(m_waitTime * 5f) & 1) == 1) {
                        m_iconSprite.SetActive(false);
                    }
                }
            } else if (m_time >= 1f) {
                // The timer ended without a hold, so the clone is removed and false tells the
                // caller to stop.
                UnityEngine.Object.Destroy(m_iconSprite);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// アニメーションを指定するクラス
    /// </summary>
    public abstract class SoldierAnimState
    {
        /// <summary>アニメーションの再生比率を取得/設定する</summary>
        public abstract float Weight { get; set; }
        /// <summary>アニメーションの有効/無効を設定する</summary>
        public abstract bool Enabled { set; }
        /// <summary>アニメーションの再生速度スケールを取得/設定する</summary>
        public abstract float Speed { get; set; }
        /// <summary>アニメーションの再生位置（時間）を取得/設定する</summary>
        public abstract float Time { get; set; }
        /// <summary>再生速度スケールを正規化したアニメーションの再生位置を取得/設定する</summary>
        public abstract float NormalizedTime { get; set; }
        /// <summary>アニメーション実行時間を取得/設定する</summary>
        public abstract float Length { get; set; }
        /// <summary>アニメーションのレイヤー番号を取得する</summary>
        public abstract int Layer { get; }
        /// <summary>アニメーションのループ設定を取得する</summary>
        public abstract WrapMode WrapMode { get; }

        /// <summary>
        /// Write-only. The sprite backend ignores it and the legacy backend forwards it.
        /// </summary>
        public abstract AnimationBlendMode BlendMode { set; }
    }

    /// <summary>
    /// アニメーションを指定するクラス
    /// </summary>
    public class SoldierAnimSpriteState : SoldierAnimState
    {
        /// <summary>
        /// Backing value for Length, which unlike the legacy backend can be set.
        /// </summary>
        private float m_length;
        private WrapMode m_wrapMode;

        public SoldierAnimSpriteState(float length, bool isLoop)
        {
            m_length = length;
            // A non-looping clip maps to ClampForever, so it holds its last frame rather than
            // rewinding.
            m_wrapMode = (isLoop == true) ? WrapMode.Loop : WrapMode.ClampForever;
        }

        /// <summary>アニメーションの再生比率</summary>
        public override float Weight { get; set; }
        /// <summary>アニメーションの有効/無効</summary>
        public override bool Enabled { set { } }
        /// <summary>アニメーションの再生速度スケール</summary>
        public override float Speed { get; set; }
        /// <summary>アニメーションの再生位置（時間）</summary>
        public override float Time { get; set; }
        /// <summary>再生速度スケールを正規化したアニメーションの再生位置</summary>
        public override float NormalizedTime { get; set; }
        /// <summary>アニメーション実行時間</summary>
        public override float Length { get { return m_length; } set { m_length = value; } }
        /// <summary>アニメーションのレイヤー番号</summary>
        public override int Layer { get { return 0; } }
        /// <summary>アニメーションのループ設定</summary>
        public override WrapMode WrapMode { get { return m_wrapMode; } }
        /// <summary>アニメーションのブレンド設定</summary>
        public override AnimationBlendMode BlendMode { set { } }
    }

    /// <summary>
    /// アニメーションを指定するクラス
    /// </summary>
    public class SoldierAnimLegacyState : SoldierAnimState
    {
        /// <summary>
        /// Every property reads or writes the wrapped AnimationState, except the Length setter,
        /// which does nothing, so Length always reports the clip's own length.
        /// </summary>
        private readonly AnimationState m_animationState;

        public SoldierAnimLegacyState(AnimationState animationState)
        {
            this.m_animationState = animationState;
        }

        /// <summary>アニメーションの再生比率</summary>
        public override float Weight { get { return this.m_animationState.weight; } set { this.m_animationState.weight = value; } }
        /// <summary>アニメーションの有効/無効</summary>
        public override bool Enabled { set { this.m_animationState.enabled = value; } }
        /// <summary>アニメーションの再生速度スケール</summary>
        public override float Speed { get { return this.m_animationState.speed; } set { this.m_animationState.speed = value; } }
        /// <summary>アニメーションの再生位置（時間）</summary>
        public override float Time { get { return this.m_animationState.time; } set { this.m_animationState.time = value; } }
        /// <summary>再生速度スケールを正規化したアニメーションの再生位置</summary>
        public override float NormalizedTime { get { return this.m_animationState.normalizedTime; } set { this.m_animationState.normalizedTime = value; } }
        /// <summary>アニメーション実行時間</summary>
        public override float Length { get { return this.m_animationState.length; } set { } }
        /// <summary>アニメーションのレイヤー番号</summary>
        public override int Layer { get { return this.m_animationState.layer; } }
        /// <summary>アニメーションのループ設定</summary>
        public override WrapMode WrapMode { get { return this.m_animationState.wrapMode; } }
        /// <summary>アニメーションのブレンド設定</summary>
        public override AnimationBlendMode BlendMode { set { this.m_animationState.blendMode = value; } }
    }
}
