/*
 * Empty component: it declares no fields or methods of its own.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class SoundAnimationTagger : MonoBehaviour
	{			
	}
}
