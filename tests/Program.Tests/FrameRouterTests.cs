using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.FrameRouter.Cache;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// NavigationRouter and its route table need a WPF Frame, so only the logic beneath them runs
    /// here: the LRU page cache and the auth attribute check.
    /// </summary>
    public class FrameRouterTests
    {
        private class PageA { }
        private class PageB { }
        private class PageC { }

        [Fact]
        public void FullCacheEvictsLeastRecentlyUsedPage()
        {
            var cache = new LRUCacheStrategy(2);
            var a = new PageA();
            cache.Put(typeof(PageA), a);
            cache.Put(typeof(PageB), new PageB());
            cache.TryGet(typeof(PageA), out _);

            // The leave callbacks of the evicted page check for a FrameworkElement, which cannot
            // load without WPF; the oldest page is already dropped from the cache by then.
            var ex = Record.Exception(() => cache.Put(typeof(PageC), new PageC()));
            Assert.True(ex is null or FileNotFoundException);

            Assert.False(cache.Contains(typeof(PageB)));
            Assert.True(cache.TryGet(typeof(PageA), out var page));
            Assert.Same(a, page);
            Assert.Equal(2, cache.Count());
        }

        [Fact]
        public void BlacklistedPageIsNeverCached()
        {
            var cache = new LRUCacheStrategy();
            cache.AddToBlacklist(typeof(PageB));
            cache.Put(typeof(PageB), new PageB());

            Assert.False(cache.TryGet(typeof(PageB), out var page));
            Assert.Null(page);
            Assert.Equal(0, cache.Count());
        }

        [Fact]
        public void RequiresAuthRejectsTypeWithoutAuthAction()
        {
            Assert.Throws<ArgumentException>(() => new RequiresAuthAttribute(typeof(PageB)));
        }
    }
}
