using System;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses
{
  /// <summary>
  /// Callers poll Run repeatedly and use its return value as a hint for the delay before the next
  /// call.
  /// </summary>
  [CLSCompliant(true)]
  public interface ICommand : IDisposable
  {
    /// <summary>
    /// Run returns the suggested milliseconds until the next call, or -1 when no deadline is
    /// pending.
    /// </summary>
    int Run();
    

    void ForceInitial();    // Force the command into the intitial state
    /// <summary>
    /// Idle() is the only way out of Done or Error.
    /// </summary>
    void Idle();

    bool Completed { get; }
    bool Error { get; }
    HandledErrorEventArgs ErrorMessage { get; }
    // busy when doing stuff and not megically completed
    bool IsBusy { get; }

    // run will through handled exceptions when called if and only if this is true. Call after ForceInitial.
    bool ForceService { get; }
  }
}
