/*
 * Pairs a map model with a list of its node models; the constructor stores both references as
 * given, without copying.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PririRo.Inner
{
    class MMSearchResult
    {
        internal MMMapModel mapModel;
        internal List<MMNodeModel> nodeModels;
       
        public MMSearchResult(MMMapModel mapModel, List<MMNodeModel> nodeModels)
        {
            this.mapModel = mapModel;
            this.nodeModels = nodeModels;
        }
    }
}
