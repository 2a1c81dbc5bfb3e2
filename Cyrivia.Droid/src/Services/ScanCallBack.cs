/*
 * Forwards BLE scan callbacks to two delegates, single results and batches. Each is invoked
 * without a null check, so both must be set before scanning starts.
 */
using System;
using System.Collections.Generic;
using Android.Bluetooth.LE;

namespace Cyrivia.Services {
    public class ScanCallBack : ScanCallback {
        public Action<ScanCallbackType, ScanResult> ScanResult { get; set; }
        public Action<IList<ScanResult>> BatchScanResults { get; set; }

        public override void OnScanResult(
            ScanCallbackType callbackType, 
            ScanResult result) {
            ScanResult(callbackType, result);
        }

        public override void OnBatchScanResults(IList<ScanResult> results) {
            BatchScanResults(results);
        }
    }
}
