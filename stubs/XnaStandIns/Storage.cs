// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Storage, which MonoGame lacks. The game keeps a
// StorageDevice field and has a completion callback that calls StorageDevice.EndShowSelector, but
// nothing calls BeginShowSelector, so no selector is ever shown. EndShowSelector hands back the one
// stand-in device; the device offers nothing, since nothing in the game uses it.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>Stands in for XNA's StorageDevice (the player's chosen save location).</summary>
    public sealed class StorageDevice
    {
        private static readonly StorageDevice defaultDevice = new StorageDevice();

        private StorageDevice()
        {
        }

        /// <summary>Ends a device selection and returns the selected device (always the one stand-in device).</summary>
        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }
            return defaultDevice;
        }
    }
}
