// Forms painted from parallel tests crash libgdiplus now and then.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
