using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Keeps the render textures made for portraits, crests and cameras. Creation is spread over
	/// frame steps, one texture a step, in the order asked for; Destroy releases them all.
	/// </summary>
	public class DynamicTextureManager
	{
		readonly List<DynamicTexture> m_textures = new List<DynamicTexture>();

		public DynamicTexture CreateTexture(Func<RenderTexture> create)
		{
			var texture = new DynamicTexture(this, create);
			m_textures.Add(texture);
			return texture;
		}

		/// <summary>
		/// A null texture is ignored.
		/// </summary>
		public void DestroyTexture(DynamicTexture texture)
		{
			if (texture != null)
			{
				texture.Destroy();
			}
		}

		/// <summary>
		/// Creates the oldest pending texture, or every pending texture when createAll is set.
		/// </summary>
		public void FramestepUpdate(bool createAll)
		{
			// A callback may ask for more textures, so the list is walked by index.
			for (int i = 0; i < m_textures.Count; ++i)
			{
				if (!m_textures[i].IsCreated)
				{
					m_textures[i].Create();
					if (!createAll)
					{
						break;
					}
				}
			}
		}

		public void Destroy()
		{
			// Each Destroy removes its entry, so the list is copied first.
			foreach (var texture in m_textures.ToArray())
			{
				texture.Destroy();
			}
			m_textures.Clear();
		}

		internal void Remove(DynamicTexture texture)
		{
			m_textures.Remove(texture);
		}
	}
}
