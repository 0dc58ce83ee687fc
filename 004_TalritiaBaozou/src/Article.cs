/*
 * Holds one article's data as public properties, several typed as object so they accept any value.
 * Only two members add behaviour: the title setter swaps null or empty input for a fixed default
 * text, and the constructor gives each new instance its own empty BitmapImage.
 */
using System.Windows.Media.Imaging;

namespace Talritia.Baozou
{
    public class Article
    {
        public object picture_updated_at { get; set; }
        public object picture_file_size { get; set; }
        public object picture_content_type { get; set; }
        public int group_id { get; set; }
        public object picture_id { get; set; }
        public int id { get; set; }
        public string tag_line { get; set; }
        public string picture { get; set; }
        public int featured { get; set; }
        /// <summary>
        /// Being typed as object, this and the other object fields need a cast before use as a
        /// specific type.
        /// </summary>
        public object content { get; set; }
        public object source { get; set; }
        public string picture_file_name { get; set; }
        public string updated_at { get; set; }
        public string published_at { get; set; }
        public object email { get; set; }
        public int score { get; set; }
        public string created_at { get; set; }
        public string comment_status { get; set; }
        public int? user_id { get; set; }

        private BitmapImage _image;
        public BitmapImage image {
            get { return _image; }
            set { _image = value; }
        }

        private string _title;
        public string title {
            get { return _title; }
            set
            {
                // The fallback runs only inside the setter, so a new Article whose title is never
                // assigned still returns null.
                if (value != null && value != string.Empty)
                {
                    _title = value;
                }
                else
                {
                    _title = "暴走漫画";
                }
            }
        }

        public Article()
        {
            this.image = new BitmapImage();
        }
    }

}
