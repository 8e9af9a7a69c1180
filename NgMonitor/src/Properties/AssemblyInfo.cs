using NgMonitor.Services;

// Listed by the About window, in Id order.
[assembly: NgMonitorVersion(1, "NgMonitor 1.0")]
[assembly: NgMonitorVersion(2, "VelrazoDebug 1.0")]
