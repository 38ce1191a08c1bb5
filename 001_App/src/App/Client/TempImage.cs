namespace App.Client
{
    using System.Drawing;

    /// <summary>
    /// One picture slot or attachment: the file on disk (Path), the file the picture came from
    /// (OriginalPath; a slot is filled only when it is set) and the edited picture in memory.
    /// </summary>
    public class TempImage
    {
        public TempImage(string path, bool isTemp)
        {
            this.Path = path;
            this.OriginalPath = path;
            this.IsTemp = isTemp;
        }

        public string Path { get; private set; }

        public string OriginalPath { get; set; }

        public Image Picture { get; set; }

        /// <summary>The file is a temp copy owned by the app.</summary>
        public bool IsTemp { get; private set; }

        /// <summary>The picture was edited and must be written again.</summary>
        public bool IsEdited { get; set; }

        /// <summary>Copies paths and flags; the picture is not shared.</summary>
        public TempImage Duplicate()
        {
            return new TempImage(this.Path, this.IsTemp) { OriginalPath = this.OriginalPath, IsEdited = this.IsEdited };
        }

        /// <summary>Keeps a clone, so the caller may go on changing or disposing its image.</summary>
        public void SetPicture(Image picture, bool edited)
        {
            Image old = this.Picture;
            this.Picture = (Image)picture?.Clone();
            old?.Dispose();
            if (edited)
            {
                this.IsEdited = true;
            }
        }

        /// <summary>Empties the slot. The file stays: a duplicate may still point at it.</summary>
        public void Reset()
        {
            this.Picture?.Dispose();
            this.Picture = null;
            this.Path = null;
            this.OriginalPath = null;
            this.IsEdited = false;
        }
    }
}
