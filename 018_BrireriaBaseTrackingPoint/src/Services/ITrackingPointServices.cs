/*
 * Contract for recording a named tracking event with a properties object derived from
 * BaseTrackingProperties.
 */
using Brireria.Base.TrackingPoint.Models;
using Brireria.Base.TrackingPoint.Models.Enums;

namespace Brireria.Base.TrackingPoint.Services
{
    public interface ITrackingPointServices
    {
        void Track<T>(TrackingEventName eventName, T properties) where T : BaseTrackingProperties;
    }
}
