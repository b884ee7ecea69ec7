/*
 * Holds the text of a gated-content unlock notice: title, header, description and bullet points,
 * which stay null when not passed.
 */
namespace KingdomsClient {
    public class GatedContentUnlockDetails {
        public string Title { get; private set; }
        public string Header { get; private set; }
        public string Description { get; private set; }
        public string[] BulletPoints { get; private set; }

        public GatedContentUnlockDetails(string title, string header, string description, string[] bulletPoints = null) {
            Title = title;
            Header = header;
            Description = description;
            BulletPoints = bulletPoints;
        }
    }
}
