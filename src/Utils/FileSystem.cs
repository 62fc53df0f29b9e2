using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Keeps the saved game in one XML file under Application.persistentDataPath.
    /// </summary>
    public class FileSystem
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(GameData));

        private string FilePath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "GameData.xml");
            }
        }

        /// <summary>
        /// The saved game, or null when there is none.
        /// </summary>
        public GameData Load()
        {
            if (!File.Exists(FilePath))
                return null;

            using (var stream = File.OpenRead(FilePath))
                return (GameData)Serializer.Deserialize(stream);
        }

        public void Save(GameData gameData)
        {
            using (var stream = File.Create(FilePath))
                Serializer.Serialize(stream, gameData);
        }
    }
}
