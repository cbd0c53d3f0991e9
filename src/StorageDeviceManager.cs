using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace FlappyAvatar
{
    public enum StorageDeviceSelectorEventResponse
    {
        Cancel, //leave the device unselected
        Force, //ask again until a device is chosen
    }

    public class StorageDeviceEventArgs : EventArgs
    {
        public StorageDeviceSelectorEventResponse EventResponse = StorageDeviceSelectorEventResponse.Cancel;
    }

    /// <summary>
    /// Asks for a storage device and keeps it, telling the game when it is chosen, when the choice
    /// is canceled and when it is disconnected.
    /// </summary>
    public class StorageDeviceManager : GameComponent
    {
        bool promptRequested = false;
        IAsyncResult selectorResult;

        public StorageDevice Device { get; private set; }

        public event EventHandler DeviceSelected;
        public event EventHandler<StorageDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<StorageDeviceEventArgs> DeviceDisconnected;

        public StorageDeviceManager(Game game)
            : base(game)
        {
        }

        public void PromptForDevice()
        {
            promptRequested = true;
        }

        public override void Update(GameTime gameTime)
        {
            // Checked before the prompt step, so a Force answer to a disconnect can reopen the
            // selector in this same update if the Guide is not showing.
            if (Device != null && !Device.IsConnected)
            {
                Device = null;
                Respond(DeviceDisconnected);
            }

            if (promptRequested && !Guide.IsVisible) //the selector is the Guide: it can't open over itself
            {
                // Cleared before the selector opens, so one request opens it once.
                promptRequested = false;
                selectorResult = StorageDevice.BeginShowSelector(null, null);
            }

            if (selectorResult != null && selectorResult.IsCompleted) //the player has chosen
            {
                Device = StorageDevice.EndShowSelector(selectorResult);
                // Cleared right after EndShowSelector, so each selector result is ended only once.
                selectorResult = null;
                if (Device == null)
                    Respond(DeviceSelectorCanceled);
                else if (DeviceSelected != null)
                    DeviceSelected(this, EventArgs.Empty);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Raises the event with fresh args that default to Cancel, so with no handler, or a
        /// handler that leaves them alone, nothing more happens. A handler that sets Force makes
        /// the next prompt check open the selector again.
        /// </summary>
        void Respond(EventHandler<StorageDeviceEventArgs> handler)
        {
            StorageDeviceEventArgs args = new StorageDeviceEventArgs();
            if (handler != null)
                handler(this, args);
            if (args.EventResponse != StorageDeviceSelectorEventResponse.Cancel)
                promptRequested = true;
        }
    }
}
