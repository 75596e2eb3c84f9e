/*
 * Exposes the views' pulse behavior, unchanged, under the app's Behaviors namespace.
 */
namespace APP_FENROTIA_SignalR.Behaviors;

public class SkeletonAnimationBehavior : Views.Behaviors.PulseBehavior { }
