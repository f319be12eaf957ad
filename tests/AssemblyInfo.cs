using Xunit;

// The WinForms tests share Mono's one display connection and the helpers' static Logger.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
