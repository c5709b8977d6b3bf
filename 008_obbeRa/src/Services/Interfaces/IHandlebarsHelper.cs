using HandlebarsDotNet;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Define interact with Handlebars compiler by way of interface.
    /// </summary>
    public interface IHandlebarsHelper
    {
        /// <summary>
        /// Access to the configured handlebars compiler - include the following helped methods.
        /// 
        ///     {{space @index}}   ... renders to "&nbsp;&nbsp;..."   for use in BT printing
        ///     {{pad 12 @index "foo"}} ... renders to "foo#####"   for use in USB slow printer
        ///     {{nl}}  .... out puts new line char
        /// 
        ///  also execute multiple methods like so...
        ///     {{nl pad 12 @index "foo"}}
        ///     
        /// </summary>
        /// <returns></returns>
        IHandlebars ConfigCompiler();
    }
}
