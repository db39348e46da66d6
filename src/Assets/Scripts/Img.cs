/*
 * Decodes raw image bytes into a Texture2D and wraps it in a centred Sprite, keeping both so they
 * can be destroyed together. Dispose destroys them once, and the finalizer calls it as a fallback.
 */
using System;
using UnityEngine;

namespace Assets.Scripts {
    [Serializable]
    public class Img : IDisposable {
        public Sprite sprite { get; private set; }
        public Texture2D texture2D { get; private set; }

        bool is_disposed;

        Sprite ConvertToSprite(Texture2D texture) {
            Rect rect = new Rect(0.0f, 0.0f, texture.width, texture.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);

            // Pixels per unit equals the texture width, so the sprite is always one world unit
            // wide. For example, a 256x128 image becomes 1 x 0.5 units.
            return Sprite.Create(texture, rect, pivot, texture.width);
        }

        public void Dispose() {
            if (is_disposed) {
                return;
            }

            // The flag is set before destroying, so a later call returns at once. This includes
            // the finalizer's call after an explicit Dispose.
            is_disposed = true;
            UnityEngine.GameObject.Destroy(sprite);
            UnityEngine.GameObject.Destroy(texture2D);
        }

        public Img(byte[] data, Vector2Int size) {
            texture2D = new Texture2D(size.x, size.y);
            texture2D.LoadImage(data);
            sprite = ConvertToSprite(texture2D);
        }

        ~Img() {
            Dispose();
        }
    }
}
