using Xunit;

// The apps run on one stand-in device (one UI loop, one Xamarin.Forms state) at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
