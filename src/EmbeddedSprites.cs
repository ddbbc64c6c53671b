/*
 * Builds a sprite from an image resource embedded in this assembly by decoding the resource's
 * bytes into a clamped texture and covering all of it with a centered pivot.
 */
using System.IO;
using System.Reflection;
using UnityEngine;

namespace AllyClarity {
    internal static class EmbeddedSprites {
        public static Sprite Load(string resourceName) {
            byte[] bytes;

            using(Stream stream = typeof(EmbeddedSprites).Assembly.GetManifestResourceStream(resourceName)) {
                using MemoryStream memory = new MemoryStream();
                stream.CopyTo(memory);

                bytes = memory.ToArray();
            }

            // LoadImage resizes the texture to fit the decoded image, so 2x2 is only its starting
            // size.
            Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            texture.LoadImage(bytes);
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.name = resourceName;

            return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
