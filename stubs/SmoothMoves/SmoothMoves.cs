// Stands in for the SmoothMoves 2D bone-animation package (BoneAnimation, Sprite, TextureAtlas,
// UserTriggerEvent). Plain: it keeps what is set on it (which animations play and their blend weights,
// swapped bone textures and materials, sprite atlas/texture/colour) and draws nothing. Bones are the
// child transforms of the animated object, found by name.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public class UserTriggerEvent
	{
		public string animationName;
		public string boneName;
	}

	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class TextureAtlas : ScriptableObject
	{
		public Material material;
	}

	public class BoneAnimation : MonoBehaviour
	{
		/// <summary>Animations playing, with their blend weight (1 when played outright).</summary>
		public Dictionary<string, float> playing = new Dictionary<string, float>();
		/// <summary>Bone name -> swapped texture name.</summary>
		public Dictionary<string, string> swappedBoneTextures = new Dictionary<string, string>();
		/// <summary>Original material -> replacement.</summary>
		public Dictionary<Material, Material> swappedMaterials = new Dictionary<Material, Material>();
		UserTriggerDelegate userTriggers;

		/// <summary>Plays the animation alone (others stop).</summary>
		public void Play(string animationName)
		{
			playing.Clear();
			playing[animationName] = 1f;
		}

		public void Blend(string animationName, float targetWeight)
		{
			if (targetWeight <= 0f) playing.Remove(animationName);
			else playing[animationName] = targetWeight;
		}

		public void Stop(string animationName) { playing.Remove(animationName); }
		public bool IsPlaying(string animationName) { return playing.ContainsKey(animationName); }

		public Transform GetBoneTransform(string boneName) { return Find(transform, boneName); }

		static Transform Find(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform c = parent.GetChild(i);
				if (c.name == name) return c;
				Transform d = Find(c, name);
				if (d != null) return d;
			}
			return null;
		}

		public void SwapBoneTexture(string boneName, string originalAtlas, string originalTexture, string newAtlas, string newTexture)
		{
			swappedBoneTextures[boneName] = newTexture;
		}

		public void RestoreBoneTexture(string boneName) { swappedBoneTextures.Remove(boneName); }

		public void SwapMaterial(Material original, Material replacement)
		{
			if (original != null) swappedMaterials[original] = replacement;
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate handler) { userTriggers += handler; }

		/// <summary>Fires the user triggers registered (what an animation's trigger frame does).</summary>
		public void FireUserTrigger(string animationName, string boneName)
		{
			if (userTriggers != null) userTriggers(new UserTriggerEvent { animationName = animationName, boneName = boneName });
		}
	}

	public class Sprite : MonoBehaviour
	{
		public TextureAtlas atlas;
		public string textureGUID;
		public Color color = Color.white;

		public void SetAtlas(TextureAtlas newAtlas) { atlas = newAtlas; }
		public void SetTextureGUID(string guid) { textureGUID = guid; }
		public void SetColor(Color newColor) { color = newColor; }
	}
}
