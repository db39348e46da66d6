/*
 * Loads PNG logos from folders under GameManager.Instance.DataDir into Img objects. Team logos are
 * keyed by the numeric file name and country logos by the file name. The class also reads
 * Settings.json on request. Team logos sit in a SerializableDictionary and country logos in a
 * plain Dictionary. Dispose destroys every loaded Img and then empties both collections, so a
 * repeated Dispose, such as the finalizer's, finds nothing to destroy.
 */
using Assets.Scripts.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.Scripts {
    [Serializable]
    public class Utilities : IDisposable {
        /// <summary>
        /// A closed, non-generic subclass gives the serializer a concrete type for the int-to-Img
        /// map.
        /// </summary>
        [Serializable]
        public class PlayerLogoDictionary : SerializableDictionary<int, Img> { }
        public PlayerLogoDictionary TeamLogos;
        public Dictionary<string, Img> CountryLogos { get; private set; }

        /// <summary>
        /// The requested size for new textures. LoadImage replaces it with the file's real
        /// dimensions.
        /// </summary>
        Vector2Int PlayerLogoSize = new Vector2Int(256, 256);
        Vector2Int CountryLogoSize = new Vector2Int(128, 96);

        public Utilities() {
            this.TeamLogos = new PlayerLogoDictionary();
            this.CountryLogos = new Dictionary<string, Img>();
        }

        ~Utilities() {
            Dispose();
        }

        private int ConvertPNGFileNameToInt(string pngFileName) {
            // "12.png" gives 12. "team.png" logs an error and gives 0.
            if (int.TryParse(System.IO.Path.GetFileNameWithoutExtension(pngFileName), out int result)) {
                return result;
            } else {
                Debug.LogError("Failed to convert PNG file name to int: " + pngFileName);
                return 0;
            }
        }

        public void LoadPlayerLogos() {
            // Lists only the files directly in the folder. Directory.GetFiles throws if the folder
            // does not exist.
            string[] files = Directory.GetFiles($@"{GameManager.Instance.DataDir}\Data\Team_Logo\");

            foreach (string logo in files) {
                string extension = Path.GetExtension(logo);

                // Ignoring case lets ".PNG" and ".Png" files load as well.
                if (extension.Equals(".png", StringComparison.OrdinalIgnoreCase)) {
                    // A repeated key keeps the first logo. For example, "7.png" and "007.png" both
                    // give 7, and two non-numeric names both give 0.
                    int teamId = ConvertPNGFileNameToInt(Path.GetFileName(logo));
                    if (this.TeamLogos.ContainsKey(teamId)) {
                        continue;
                    }
                    byte[] bytes = File.ReadAllBytes(logo);
                    this.TeamLogos.Add(teamId, new Img(bytes, PlayerLogoSize));
                }
            }
        }

        public void LoadCountryLogos() {
            string[] files = Directory.GetFiles($@"{GameManager.Instance.DataDir}\Data\Country\");

            foreach (string logo in files) {
                string extension = Path.GetExtension(logo);
                if (extension.Equals(".png", StringComparison.OrdinalIgnoreCase)) {
                    // The key is the file name without its extension, compared case-sensitively. A
                    // repeated key, such as "BR.png" and "BR.PNG", keeps the first logo.
                    string code = Path.GetFileNameWithoutExtension(logo);
                    if (this.CountryLogos.ContainsKey(code)) {
                        continue;
                    }
                    byte[] bytes = File.ReadAllBytes(logo);
                    this.CountryLogos.Add(code, new Img(bytes, CountryLogoSize));
                }
            }
        }
        public Settings GetSettingsConf() {
            // Reads and deserializes the whole file on every call, so each call returns a new
            // copy.
            return JsonConvert.DeserializeObject<Settings>(File.ReadAllText($@"{GameManager.Instance.DataDir}\Data\Conf\Settings.json"));
        }

        private void DisposePlayerLogos() {
            foreach (var data in this.TeamLogos) {
                data.Value.Dispose();
            }

            // Clearing after disposal keeps the keys from pointing at destroyed images.
            this.TeamLogos.Clear();
        }

        private void DisposeCountryLogos() {
            foreach (var data in this.CountryLogos) {
                data.Value.Dispose();
            }

            this.CountryLogos.Clear();
        }

        public void Dispose() {
            DisposePlayerLogos();
            DisposeCountryLogos();
        }
    }
}
