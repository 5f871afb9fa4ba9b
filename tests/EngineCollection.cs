using Xunit;

/// <summary>Tests that touch the engine's static state (the player loop, input, the UI stack) run one at a time.</summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }
