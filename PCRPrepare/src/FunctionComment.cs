/*
 * Holds a comment step. The constructor tags it with the Comment function code and stores the
 * text.
 */
using System;
using System.Collections.Generic;

namespace PCRPrepare
{
    class FunctionComment:FunctionBase
    {
        public int FunctionCode = 0;
        public FunctionComment(string szComment)
        {
            BaseFunctionName = BasicFunction.Comment;
            CommentText = szComment;

        }
        public override List<int[]> GetCommand()
        {
            List<int[]> FuntionCommand = new List<int[]>();
            int[] a1 = new int[10];
            // Only the function code is set. CommentText does not reach the ten-int frame, whose
            // other slots stay zero.
            a1[0] = (int)BaseFunctionName; 

            FuntionCommand.Add(a1);
            return FuntionCommand;
        }

      public String CommentText{ get; set; }
    }
}
