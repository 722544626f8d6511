/*
 * Holds one StorageDevice reference, null until a caller sets it; the component adds no per-frame
 * behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace ERS.Components
{
    public class StorageComponent : GameComponent
    {
        private StorageDevice storageDevice = null;
        public StorageDevice StorageDevice
        {
            get { return storageDevice; }
            set { storageDevice = value; }
        }

        public StorageComponent(Game game)
            : base(game)
        {
        }
    }
}
