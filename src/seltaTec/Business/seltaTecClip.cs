using System;

namespace seltaTec.Business
{
    /// <summary>
    /// A video clip of a video module: the video and thumbnail file names are relative to the VideoFolder setting.
    /// </summary>
    public class seltaTecClip
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string VideoURL { get; set; }
        public string ImageURL { get; set; }
        public string Description { get; set; }
        public bool IsPublished { get; set; }

        public seltaTecClip()
        {
            ImageURL = string.Empty;
        }
    }
}
