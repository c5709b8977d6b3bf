/*
 * Carries an image's raw bytes, set once at construction and only readable afterwards, as event
 * data.
 */
using System;

namespace obbeRa.EventHandlers
{
    public class ImagePropertyChangedEventArgs : EventArgs
    {
        private byte[] _image;

        public ImagePropertyChangedEventArgs(byte[] image)
        {
            _image = image;
        }

        public byte[] Image
        {
            get { return _image; }
        }
    }
}
