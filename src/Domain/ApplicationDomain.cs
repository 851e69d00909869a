/*
 * Wraps the runtime's process-exit, first-chance exception and unhandled exception notifications
 * in replaceable ActionEvent objects. Only a Main domain subscribes to AppDomain.CurrentDomain,
 * and Current is such a domain, created on first use of the class.
 */
using System.Runtime.ExceptionServices;
using Openlabs.Mgcxm.Internal;

namespace SolneZo.Domain;

public sealed class ApplicationDomain {
    public static readonly ApplicationDomain Current = new ApplicationDomain(ApplicationDomainType.Main);
    private ApplicationDomainType _appDomainType;

    private ActionEvent _onProcessExit = new ActionEvent(256);
    private ActionEvent<Exception> _onFirstChanceException = new ActionEvent<Exception>(256);
    private ActionEvent<Exception> _onUnhandledException = new ActionEvent<Exception>(256);

    /// <summary>
    /// Each Main instance, not just Current, adds its own set of runtime handlers.
    /// </summary>
    public ApplicationDomain(ApplicationDomainType domainType) {
        _appDomainType = domainType;
        Initialize();
    }

    private void Initialize() {
        if (_appDomainType == ApplicationDomainType.Main) {
            // Each handler reads the field when the event fires, so an event object swapped in
            // through a setter receives later notifications.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => _onProcessExit.Invoke(true);
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => _onFirstChanceException.Invoke(e.Exception, true);
            AppDomain.CurrentDomain.UnhandledException += (s, e) => _onUnhandledException.Invoke((Exception)e.ExceptionObject, true);
        }
    }

    public ActionEvent OnProcessExit {
        get => _onProcessExit;
        set => _onProcessExit = value;
    }

    public ActionEvent<Exception> OnFirstChanceException {
        get => _onFirstChanceException;
        set => _onFirstChanceException = value;
    }

    public ActionEvent<Exception> OnUnhandledException {
        get => _onUnhandledException;
        set => _onUnhandledException = value;
    }
}
