/*
 * Creates Serilog loggers tagged with SourceContext. The two-argument form joins its arguments
 * with a dot, as in "Loader.Save".
 */
using Serilog;

namespace Posh
{
    public static class Logging
    {
        public static ILogger ForContext(string className) => Serilog.Log.ForContext("SourceContext", className);
        public static ILogger ForContext(string className, string parameter) => Serilog
            .Log
            .ForContext("SourceContext", className+"."+parameter);
    }
}
