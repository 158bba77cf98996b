/*
 * Holds a document operation's progress, success flag, result object and finished flag.
 */
using System;

public class JCloudDocumentOperation
{
    public float progress;
    public bool success;
    public System.Object result;
    public bool finished;

    public JCloudDocumentOperation()
    {

    }

}
