/*
 * Exception base whose subclasses put their user-facing text in DisplayMessage rather than
 * Message.
 */
using System;

namespace LibraryFlex.Exception
{
    public class ExceptionBase : System.Exception
    {
        public string DisplayMessage { get; set; }
    }
}
