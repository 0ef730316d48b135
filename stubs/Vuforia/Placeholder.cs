namespace Vuforia { }
