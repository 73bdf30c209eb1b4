using System;

/// Exception that carries a textual description of an error.
class ChartSetupException : Exception {
  private string errorMessage;

  /// <summary>
  /// The text is not passed to the base class, so Exception.Message keeps its default.
  /// </summary>
  public ChartSetupException(string message) {
    errorMessage = message;
  }
  
  /// Textual description of the error.
  public string Description {
    get { return errorMessage; }
  }
}
