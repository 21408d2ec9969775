/*
 * Loads device images by name from file paths built from a resource prefix and the .jpg extension,
 * and caches them in a static sorted list. Non-standard names fall back to the default image when
 * their file is missing or fails to load, while missing standard images throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Torlalio;

namespace BelreLio
{
    public class DeviceImage
    {
        private string TAG { get { return "DeviceImage"; } }
        public const string DEVICE_IMAGES = "DeviceImages.";
        public const string DEVICE_IMAGE_EXTENSION = ".jpg";
        public const string DEFAULT_DEVICE_IMAGE = "defaultdevice";
        public const string DISCONNECTED_DEVICE_IMAGE = "disconnecteddevice";
        public const string UNKNOWN_DEVICE_IMAGE = "unknowndevice";

        /// <summary>
        /// Shared by all callers and keyed by device name; a name whose load failed is stored here
        /// with the default image, so later calls skip the disk.
        /// </summary>
        private static SortedList<string, Image> deviceImages = new SortedList<string, Image>();

        /// <summary>
        /// Load Image using device name
        /// </summary>
        /// <param name="name">Device name.</param>
        /// <returns>Image</returns>
        public static Image LoadDeviceImage(string name)
        {
            if (!deviceImages.ContainsKey(name))
            {
                string path = File.ResourceNameToFilePath(DeviceImage.DEVICE_IMAGES + name, DEVICE_IMAGE_EXTENSION);
                bool fileExists = File.Exists(path);

                // The three standard names must exist on disk; a missing one raises
                // NotSupportedException instead of falling back.
                if (name == DISCONNECTED_DEVICE_IMAGE || name == UNKNOWN_DEVICE_IMAGE || name == DEFAULT_DEVICE_IMAGE)
                {
                    // Standard device image, throw exception if it doesn't exist
                    if (!fileExists)
                        throw new NotSupportedException("Could not find standard device image " + path);
                }
                else if (!fileExists)
                {
                    // This path returns the default without caching it under the requested name,
                    // so each later call for that name checks the file again.
                    return LoadDeviceImage(DEFAULT_DEVICE_IMAGE);
                }
                try
                {
                    deviceImages[name] = Image.FromFile(path);
                }
                catch (Exception)
                {
                    // Rethrowing for the default name stops the fallback below from recursing into
                    // itself forever.
                    if (name == DEFAULT_DEVICE_IMAGE)
                        throw;
                    deviceImages[name] = LoadDeviceImage(DEFAULT_DEVICE_IMAGE);
                }
            }
            return deviceImages[name];
        }
    }
}
