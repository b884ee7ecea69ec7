using System;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// A render texture made by a callback that its DynamicTextureManager runs on a later frame
	/// step. The callback puts the texture where it is shown and returns it.
	/// </summary>
	public class DynamicTexture
	{
		readonly DynamicTextureManager m_manager;
		readonly Func<RenderTexture> m_create;
		RenderTexture m_texture;

		public DynamicTexture(DynamicTextureManager manager, Func<RenderTexture> create)
		{
			m_manager = manager;
			m_create = create;
		}

		public bool IsCreated
		{
			get { return m_texture != null; }
		}

		/// <summary>
		/// Runs the callback; a texture from an earlier run is released first.
		/// </summary>
		public void Create()
		{
			Release();
			m_texture = m_create();
		}

		/// <summary>
		/// Releases the texture and drops this entry from its manager, so a texture still pending
		/// is never created.
		/// </summary>
		public void Destroy()
		{
			Release();
			m_manager.Remove(this);
		}

		void Release()
		{
			if (m_texture != null)
			{
				m_texture.Release();
				UnityEngine.Object.Destroy(m_texture);
				m_texture = null;
			}
		}
	}
}
