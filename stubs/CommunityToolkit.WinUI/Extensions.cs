// Stand-in for the Windows Community Toolkit extensions the programs call (CommunityToolkit.WinUI.Extensions,
// not served): FindDescendant over the visual tree, DispatcherQueue.EnqueueAsync, Storyboard.BeginAsync.
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;

namespace CommunityToolkit.WinUI
{
    public static class DependencyObjectExtensions
    {
        /// <summary>The first descendant of type T in the visual tree (depth first).</summary>
        public static T? FindDescendant<T>(this DependencyObject element) where T : DependencyObject
            => element.FindDescendant<T>(static _ => true);

        /// <summary>The first descendant of type T in the visual tree (depth first) that matches the predicate.</summary>
        public static T? FindDescendant<T>(this DependencyObject element, Func<T, bool> predicate) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match && predicate(match))
                    return match;
                if (child.FindDescendant(predicate) is T found)
                    return found;
            }
            return null;
        }
    }

    public static class DispatcherQueueExtensions
    {
        /// <summary>Runs the function on the queue's thread and completes when it has.</summary>
        public static Task EnqueueAsync(this DispatcherQueue dispatcher, Func<Task> function,
            DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
        {
            if (dispatcher.HasThreadAccess)
                return function();

            var completion = new TaskCompletionSource();
            if (!dispatcher.TryEnqueue(priority, async () =>
                {
                    try
                    {
                        await function();
                        completion.SetResult();
                    }
                    catch (Exception ex)
                    {
                        completion.SetException(ex);
                    }
                }))
            {
                completion.SetException(new InvalidOperationException("The dispatcher queue refused the work item."));
            }
            return completion.Task;
        }
    }
}

namespace CommunityToolkit.WinUI.Animations
{
    public static class StoryboardAnimations
    {
        /// <summary>Starts the storyboard and completes when it has finished.</summary>
        public static Task BeginAsync(this Storyboard storyboard)
        {
            var completion = new TaskCompletionSource();
            void OnCompleted(object? sender, object e)
            {
                storyboard.Completed -= OnCompleted;
                completion.SetResult();
            }
            storyboard.Completed += OnCompleted;
            storyboard.Begin();
            return completion.Task;
        }
    }
}
