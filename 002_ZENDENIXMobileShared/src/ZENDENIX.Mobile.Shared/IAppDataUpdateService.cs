/*
 * Registers an Action for a build number and accepts a current build number to update to.
 */
using System;

namespace ZENDENIX.Mobile.Shared
{
    public interface IAppDataUpdateService
    {
        void UpdateToBuildNumber(int currentBuildNumber);
        void RegisterUpdateHandler(int forBuildNumber, Action handler);
    }
}
