using System.IO;
using UnityEngine;

public class OnEnabledScript : MonoBehaviour {
	void OnEnable() {
	}
}

/// <summary>
/// Shows the texture written by DynamicTextureWrite, loaded by name from Resources.
/// </summary>
public class DynamicTextureRead : MonoBehaviour {
	void Start() {
		Texture2D texture = Resources.Load("_RenderTextures/TestTexture", typeof(Texture2D)) as Texture2D;
		GetComponent<Renderer>().material.mainTexture = texture;
	}
	void Update() {
	}
}

/// <summary>
/// Blends the input texture half and half with diagonal stripes and saves the result as a PNG under
/// Resources.
/// </summary>
public class DynamicTextureWrite : MonoBehaviour {
	public Texture2D InputTexture;
	void Start() {
		// We create a new texture the same width and height as our last one.
		Texture2D texture = new Texture2D(InputTexture.width, InputTexture.height);

		for(int y = 0; y < texture.height; y++) {
			for(int x = 0; x < texture.width; x++) {
				// Here we pick 1 of 4 colors for the current pixel.
				// x + y determines the diagonal band that the current pixel is on.
				int xy = (x + y) % (25 + 25 + 26 + 26);
				Color color;
				if(xy < 25) {
					color = Color.red;
				} else if(xy >= 25 && xy < 25 + 26) {
					color = Color.Lerp(Color.red, Color.blue, 0.25f);
				} else if(xy >= 25 + 26 && xy < 25 + 26 + 25) {
					color = Color.Lerp(Color.red, Color.blue, 0.5f);
				} else { // xy < 25 + 26 + 25 + 26
					color = Color.Lerp(Color.red, Color.blue, 0.75f);
				}

				// The input texture must be readable, otherwise GetPixel throws.
				Color test = InputTexture.GetPixel(x, y);
				texture.SetPixel(x, y, test * 0.5f + color * 0.5f);
			}
		}

		// Really Important or you will see nothing!
		texture.Apply();

		// Writing into the data path only works in the editor or where that folder is writable.
		string fullpath = Application.dataPath + "/Resources/_RenderTextures/TestTexture.png";
		byte[] bytes = texture.EncodeToPNG();
		FileStream fileStream = File.Open(fullpath, FileMode.Create);
		BinaryWriter writer = new BinaryWriter(fileStream);
		writer.Write(bytes);
		fileStream.Dispose();

		// Set the texture on the plane
		GetComponent<Renderer>().material.mainTexture = InputTexture;
	}
}
