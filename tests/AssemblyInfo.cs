using Xunit;

// The WinForms tests share one message loop thread and the stand-ins' state files.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
