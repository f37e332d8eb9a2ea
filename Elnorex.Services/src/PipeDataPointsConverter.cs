/*
 * Turns one telemetry record, already split into a string array, into either a ParticleDeviceState
 * (output and mode flags) or one or more ParticleDataPoint objects (sensor readings), with the
 * caller's ProductType choosing the field layout. In both paths data[0] is taken as the serial and
 * data[1] as a Unix timestamp parsed with uint.Parse, and everything from data[2] on is read at
 * fixed positions that differ per product group. processPipeDeviceStates dispatches to the
 * set*Values helpers. processPipeDataPoints splits "SN" records and routes each through
 * getDataPoint to a set*DataPoints helper, which builds readings with createDataPoint. Most
 * helpers wrap their reads in an empty catch, so a short or malformed array leaves the result
 * partly filled instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;

namespace Elnorex.Services
{
    /// <summary>
    /// Holds no state of its own, so each method works only on its arguments, although
    /// processPipeDeviceStates rewrites the caller's array in place.
    /// </summary>
    public class PipeDataPointsConverter : IPipeDataPointsConverter
    {
        /// <summary>
        /// Maps exactly "1" to true and "0" to false; anything else, including null, "true" or " 1"
        /// with a space, gives null, so an unset flag and an unreadable one look the same to the
        /// caller.
        /// </summary>
        private bool? trueFalseOrNull(string value)
        {
            if (value == "1") return true;
            if (value == "0") return false;
            return null;
        }

        /// <summary>
        /// Fills a ParticleDeviceState from the record. data needs at least two items, because
        /// data[1] is parsed with uint.Parse outside any catch and a missing, empty or non-numeric
        /// timestamp throws to the caller. Product types that match no case get only id, sn and ts.
        /// </summary>
        public ParticleDeviceState processPipeDeviceStates(string deviceId, ProductType productType, string[] data)
        {
            // From index 2 onward, empty strings become null in the caller's own array, and the
            // helpers depend on this: each '!= null' guard then skips int.Parse, which would throw
            // on an empty string. Indices 0 and 1 are left as they are.
            for (var i = 2; i < data.Length; i++)
                if (data[i] == "") data[i] = null;

            // sn and ts come straight from data[0] and data[1], which the empty-to-null pass
            // skipped, so an empty serial stays an empty string here.
            var particleDeviceState = new ParticleDeviceState
            {
                id = deviceId,
                sn = data[0],
                ts = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]))
            };

            // Each product group has its own layout after the timestamp. The helpers read fixed
            // indices, so the length the device sends must suit the group chosen here.
            switch (productType)
            {
                case ProductType.DigitalPump025hp:
                case ProductType.RoutingSwitch5p:
                case ProductType.RoutingSwitch10p:
                case ProductType.NutrientController:
                case ProductType.IrrigationController033:
                case ProductType.IrrigationController025:
                case ProductType.NutrientController025:
                case ProductType.NutrientController033:
                case ProductType.IrrigationController047:
                case ProductType.NutrientController047:
                case ProductType.IrrigationController050:
                case ProductType.EnvironmentLightingCanopy:
                case ProductType.IrrigationController091:
                case ProductType.IrrigationController100:
                case ProductType.BulkheadSwitch:
                case ProductType.Controller025Stp:
                case ProductType.NutrientController025Stp:
                case ProductType.Controller025OuSp:
                case ProductType.NutrientController025OuSp:
                case ProductType.OutdoorController:
                case ProductType.Controller025Stpo:
                case ProductType.NutrientController025Stpo:
                case ProductType.EnvironmentLightingCanopy2:
                case ProductType.SwitchController3Vdc:
                case ProductType.WallSwitch:
                case ProductType.LightPanel2OutputsLm:
                case ProductType.BacnetGateway:
                    // Eight four-slot groups from data[2]; a record of 34 or more items with valid
                    // integers fills a through h.
                    setAuxValues(particleDeviceState, data);
                    break;

                case ProductType.MultiOutputSwitch:
                case ProductType.MultiOutputSwitchDc:
                case ProductType.IrrigationConrollerMultiPump:
                case ProductType.BulkheadSwitch2:
                case ProductType.NutrientController4OutputsSp:
                case ProductType.SwitchController:
                case ProductType.AnalogOutputControllerSp:
                    // Up to 24 four-slot groups from data[2]; a record too short for all of them
                    // fills only the leading groups.
                    setSwitchValues(particleDeviceState, data);
                    break;

                case ProductType.MultiSwitchController:
                    // setSwitchValues reads slots 2, 3 and 5 of every group, then
                    // setExtendedValues collects the slots at 4, 8, 12 and so on that
                    // setSwitchValues skips, so both read the same array without overlap.
                    setSwitchValues(particleDeviceState, data);
                    setExtendedValues(particleDeviceState, data);
                    break;

                case ProductType.NitrogenDoser:
                    // Unlike the other helpers, setPumpValues has no catch, so a record with fewer
                    // than six items makes this method throw an IndexOutOfRangeException to the
                    // caller.
                    setPumpValues(particleDeviceState, data);
                    break;
            }

            return particleDeviceState;
        }

        /// <summary>
        /// Reads one group with the same layout as the first group of setAuxValues: flags at
        /// data[2] and data[3], data[4] unused, and an integer at data[5] parsed only when it is
        /// not null.
        /// </summary>
        private void setPumpValues(ParticleDeviceState particleDeviceStates, string[] data)
        {
            // Only "1" or "0" count as flags here; anything else gives null.
            particleDeviceStates.pa = trueFalseOrNull(data[2]);
            particleDeviceStates.pam = trueFalseOrNull(data[3]);
            // int.Parse still throws on a non-numeric value such as "12a", and with no catch here
            // that exception reaches the caller of processPipeDeviceStates.
            if (data[5] != null)
                particleDeviceStates.pat = int.Parse(data[5]);
        }

        /// <summary>
        /// Each group of four holds two flags, a raw string kept unparsed and an optional integer.
        /// Group n (0 for a, 7 for h) starts at 2 + 4n, so group c reads data[10], data[11],
        /// data[12] and data[13].
        /// </summary>
        private void setAuxValues(ParticleDeviceState particleDeviceState, string[] data)
        {
            // Any exception, whether from a short array or from int.Parse failing on something
            // like "x", ends the whole block: every field assigned before that point keeps its
            // value and every later one stays unset. With a 20-item array, groups a to d are
            // filled, e and em are set, and reading data[20] for ebv throws.
            try
            {
                particleDeviceState.a = trueFalseOrNull(data[2]);
                particleDeviceState.am = trueFalseOrNull(data[3]);
                // Stored as the raw string, possibly null after the empty-to-null pass, with no
                // parsing; setPumpValues and setSwitchValues skip this slot.
                particleDeviceState.abv = data[4];
                // This check works only because the caller turned empty strings into null;
                // int.Parse("") would otherwise throw and stop the remaining groups.
                if (data[5] != null)
                    particleDeviceState.at = int.Parse(data[5]);

                particleDeviceState.b = trueFalseOrNull(data[6]);
                particleDeviceState.bm = trueFalseOrNull(data[7]);
                particleDeviceState.bbv = data[8];
                if (data[9] != null)
                    particleDeviceState.bt = int.Parse(data[9]);

                particleDeviceState.c = trueFalseOrNull(data[10]);
                particleDeviceState.cm = trueFalseOrNull(data[11]);
                particleDeviceState.cbv = data[12];
                if (data[13] != null)
                    particleDeviceState.ct = int.Parse(data[13]);

                particleDeviceState.d = trueFalseOrNull(data[14]);
                particleDeviceState.dm = trueFalseOrNull(data[15]);
                particleDeviceState.dbv = data[16];
                if (data[17] != null)
                    particleDeviceState.dt = int.Parse(data[17]);

                particleDeviceState.e = trueFalseOrNull(data[18]);
                particleDeviceState.em = trueFalseOrNull(data[19]);
                particleDeviceState.ebv = data[20];
                if (data[21] != null)
                    particleDeviceState.et = int.Parse(data[21]);

                particleDeviceState.f = trueFalseOrNull(data[22]);
                particleDeviceState.fm = trueFalseOrNull(data[23]);
                particleDeviceState.fbv = data[24];
                if (data[25] != null)
                    particleDeviceState.ft = int.Parse(data[25]);

                particleDeviceState.g = trueFalseOrNull(data[26]);
                particleDeviceState.gm = trueFalseOrNull(data[27]);
                particleDeviceState.gbv = data[28];
                if (data[29] != null)
                    particleDeviceState.gt = int.Parse(data[29]);

                particleDeviceState.h = trueFalseOrNull(data[30]);
                particleDeviceState.hm = trueFalseOrNull(data[31]);
                particleDeviceState.hbv = data[32];
                // data[33] is the last index read, so 34 items are needed for group h to be filled
                // completely.
                if (data[33] != null)
                    particleDeviceState.ht = int.Parse(data[33]);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Collects the value at every fourth index, from 4 up to 96, into dv, and stops at the
        /// first index past the end of the array. For a 13-item array it takes data[4], data[8] and
        /// data[12]; index 16 is then out of range and the loop ends, so dv gets three items.
        /// Entries can be null where the device sent an empty string.
        /// </summary>
        private void setExtendedValues(ParticleDeviceState particleDeviceState, string[] data)
        {
            var sensors = new List<string>();

            for (var i = 0; i < 24; i++)
            {
                // count is the position to read, (i + 1) * 4, not a number of items: i = 0 gives 4
                // and i = 23 gives 96.
                var count = ((i + 1) * 4);
                // This break keeps the read inside the array without a catch, and it ends the loop
                // before 24 items when the record is short.
                if (count >= data.Length)
                    break;
                sensors.Add(data[count]);
            }

            // dv is assigned only when at least one index was in range, so an array of four or
            // fewer items leaves dv as it was.
            if (sensors.Any())
                particleDeviceState.dv = sensors.ToArray();
        }

        /// <summary>
        /// Group k, from 1 to 24, reads a flag at 4k - 2, a flag at 4k - 1 and an optional integer
        /// at 4k + 1, skipping 4k. For k = 3 that is data[10], data[11] and data[13], with data[12]
        /// left to setExtendedValues. All 24 groups need 98 items.
        /// </summary>
        private void setSwitchValues(ParticleDeviceState particleDeviceState, string[] data)
        {
            // As in setAuxValues, the empty catch stops at the first out-of-range index or bad
            // integer and keeps what was already assigned. A 30-item array fills d1 through d7 and
            // then fails on data[30], leaving d8 onward unset.
            try
            {
                particleDeviceState.d1 = trueFalseOrNull(data[2]);
                particleDeviceState.d1m = trueFalseOrNull(data[3]);
                if (data[5] != null)
                    particleDeviceState.d1t = int.Parse(data[5]);

                particleDeviceState.d2 = trueFalseOrNull(data[6]);
                particleDeviceState.d2m = trueFalseOrNull(data[7]);
                if (data[9] != null)
                    particleDeviceState.d2t = int.Parse(data[9]);

                particleDeviceState.d3 = trueFalseOrNull(data[10]);
                particleDeviceState.d3m = trueFalseOrNull(data[11]);
                if (data[13] != null)
                    particleDeviceState.d3t = int.Parse(data[13]);

                particleDeviceState.d4 = trueFalseOrNull(data[14]);
                particleDeviceState.d4m = trueFalseOrNull(data[15]);
                if (data[17] != null)
                    particleDeviceState.d4t = int.Parse(data[17]);

                particleDeviceState.d5 = trueFalseOrNull(data[18]);
                particleDeviceState.d5m = trueFalseOrNull(data[19]);
                if (data[21] != null)
                    particleDeviceState.d5t = int.Parse(data[21]);

                particleDeviceState.d6 = trueFalseOrNull(data[22]);
                particleDeviceState.d6m = trueFalseOrNull(data[23]);
                if (data[25] != null)
                    particleDeviceState.d6t = int.Parse(data[25]);

                particleDeviceState.d7 = trueFalseOrNull(data[26]);
                particleDeviceState.d7m = trueFalseOrNull(data[27]);
                if (data[29] != null)
                    particleDeviceState.d7t = int.Parse(data[29]);

                particleDeviceState.d8 = trueFalseOrNull(data[30]);
                particleDeviceState.d8m = trueFalseOrNull(data[31]);
                if (data[33] != null)
                    particleDeviceState.d8t = int.Parse(data[33]);

                particleDeviceState.d9 = trueFalseOrNull(data[34]);
                particleDeviceState.d9m = trueFalseOrNull(data[35]);
                if (data[37] != null)
                    particleDeviceState.d9t = int.Parse(data[37]);

                particleDeviceState.d10 = trueFalseOrNull(data[38]);
                particleDeviceState.d10m = trueFalseOrNull(data[39]);
                if (data[41] != null)
                    particleDeviceState.d10t = int.Parse(data[41]);

                particleDeviceState.d11 = trueFalseOrNull(data[42]);
                particleDeviceState.d11m = trueFalseOrNull(data[43]);
                if (data[45] != null)
                    particleDeviceState.d11t = int.Parse(data[45]);

                particleDeviceState.d12 = trueFalseOrNull(data[46]);
                particleDeviceState.d12m = trueFalseOrNull(data[47]);
                if (data[49] != null)
                    particleDeviceState.d12t = int.Parse(data[49]);

                particleDeviceState.d13 = trueFalseOrNull(data[50]);
                particleDeviceState.d13m = trueFalseOrNull(data[51]);
                if (data[53] != null)
                    particleDeviceState.d13t = int.Parse(data[53]);

                particleDeviceState.d14 = trueFalseOrNull(data[54]);
                particleDeviceState.d14m = trueFalseOrNull(data[55]);
                if (data[57] != null)
                    particleDeviceState.d14t = int.Parse(data[57]);

                particleDeviceState.d15 = trueFalseOrNull(data[58]);
                particleDeviceState.d15m = trueFalseOrNull(data[59]);
                if (data[61] != null)
                    particleDeviceState.d15t = int.Parse(data[61]);

                particleDeviceState.d16 = trueFalseOrNull(data[62]);
                particleDeviceState.d16m = trueFalseOrNull(data[63]);
                if (data[65] != null)
                    particleDeviceState.d16t = int.Parse(data[65]);

                particleDeviceState.d17 = trueFalseOrNull(data[66]);
                particleDeviceState.d17m = trueFalseOrNull(data[67]);
                if (data[69] != null)
                    particleDeviceState.d17t = int.Parse(data[69]);

                particleDeviceState.d18 = trueFalseOrNull(data[70]);
                particleDeviceState.d18m = trueFalseOrNull(data[71]);
                if (data[73] != null)
                    particleDeviceState.d18t = int.Parse(data[73]);

                particleDeviceState.d19 = trueFalseOrNull(data[74]);
                particleDeviceState.d19m = trueFalseOrNull(data[75]);
                if (data[77] != null)
                    particleDeviceState.d19t = int.Parse(data[77]);

                particleDeviceState.d20 = trueFalseOrNull(data[78]);
                particleDeviceState.d20m = trueFalseOrNull(data[79]);
                if (data[81] != null)
                    particleDeviceState.d20t = int.Parse(data[81]);

                particleDeviceState.d21 = trueFalseOrNull(data[82]);
                particleDeviceState.d21m = trueFalseOrNull(data[83]);
                if (data[85] != null)
                    particleDeviceState.d21t = int.Parse(data[85]);

                particleDeviceState.d22 = trueFalseOrNull(data[86]);
                particleDeviceState.d22m = trueFalseOrNull(data[87]);
                if (data[89] != null)
                    particleDeviceState.d22t = int.Parse(data[89]);

                particleDeviceState.d23 = trueFalseOrNull(data[90]);
                particleDeviceState.d23m = trueFalseOrNull(data[91]);
                if (data[93] != null)
                    particleDeviceState.d23t = int.Parse(data[93]);

                particleDeviceState.d24 = trueFalseOrNull(data[94]);
                particleDeviceState.d24m = trueFalseOrNull(data[95]);
                if (data[97] != null)
                    particleDeviceState.d24t = int.Parse(data[97]);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns a list of readings: one item for an ordinary record, or one item per four-slot
        /// sensor record when data[2] is "SN". Reading data[2] needs at least three items, and
        /// outside the "SN" branch any exception from getDataPoint reaches the caller. Unlike
        /// processPipeDeviceStates, this path does not turn empty strings into null.
        /// </summary>
        public IEnumerable<ParticleDataPoint> processPipeDataPoints(string deviceId, ProductType productType, string[] data)
        {
            var particleDataPoints = new List<ParticleDataPoint>();

            // The comparison is exact and case-sensitive, so "sn" takes the ordinary path.
            if (data[2] == "SN")
            {
                // Each sensor record is four items from index 3: module serial, sensor index,
                // value and soil temperature. A trailing partial record reads past the end and is
                // dropped by the catch; with 10 items, the record at 3 to 6 is kept and the one
                // starting at 7 fails when it reaches data[10].
                for (var i = 3; i < data.Length; i = i + 4)
                {
                    // The try covers both building and converting one record, so a bad timestamp,
                    // a null serial or an out-of-range index drops only that record and the loop
                    // goes on. If data[1] is bad, every record fails and the list comes back
                    // empty.
                    try
                    {
                        // PadLeft adds leading zeros up to eight characters, so "4521" becomes
                        // "00004521"; a serial of eight or more characters is kept as it is.
                        var moduleSerialNumber = data[i].PadLeft(8, '0');
                        var sensorIndex = data[i + 1];
                        var sensorValue = data[i + 2];
                        var soilTemp = data[i + 3];
                        // The rebuilt seven-item array keeps data[0] and data[1] and puts "SN"
                        // back at index 2. getDataPoint therefore sees the same header as an
                        // ordinary record, and for irrigation product types
                        // setIrrigationControllerDataPoints takes its "SN" branch and reads
                        // indices 3 to 6.
                        var dataPoint = new[] { data[0], data[1], "SN", moduleSerialNumber, sensorIndex, sensorValue, soilTemp };
                        particleDataPoints.Add(getDataPoint(deviceId, productType, dataPoint));
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                // Ordinary records pass through unchanged, and the product type alone decides
                // which indices are read.
                particleDataPoints.Add(getDataPoint(deviceId, productType, data));
            }


            return particleDataPoints;
        }

        /// <summary>
        /// Builds one ParticleDataPoint with DeviceId, ModuleSerialNumber from data[0] and
        /// TimeStamp from data[1], then lets the product type pick one helper to fill the readings.
        /// The data[1] parse here has no catch, so a bad timestamp throws before any helper runs.
        /// </summary>
        private ParticleDataPoint getDataPoint(string deviceId, ProductType productType, string[] data)
        {
            var particleDataPoint = new ParticleDataPoint { DeviceId = deviceId, ModuleSerialNumber = data[0], TimeStamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1])) };

            switch (productType)
            {
                // LightPanel2OutputsLm, SwitchController and MultiSwitchController are listed only
                // to break, which gives the same result as an unlisted product type: only the
                // three base fields are set.
                case ProductType.LightPanel2OutputsLm:
                    break;
                case ProductType.SwitchController:
                    break;
                case ProductType.MultiSwitchController:
                    break;
                case ProductType.EnvironmentLightingCanopy:
                case ProductType.BulkPanel2002:
                case ProductType.EnvironmentLighting310:
                case ProductType.CanopyController015:
                case ProductType.Stp025Enviro:
                case ProductType.LightPanel:
                case ProductType.BulkheadControl:
                case ProductType.BulkPanel2008:
                case ProductType.ControllerOu:
                case ProductType.Environment2Controller:
                case ProductType.EnvironmentLightingCanopy2:
                    // Fixed layout of seven readings at data[2] to data[8], each with its unit and
                    // metric set in code rather than sent in the record.
                    setEnvironmentLightingCanopyDataPoints(particleDataPoint, data);
                    break;

                case ProductType.MultiOutputSwitch:
                case ProductType.IrrigationController025:
                case ProductType.IrrigationController047:
                case ProductType.BulkPanel2004Lm:
                case ProductType.BulkheadSwitch2024:
                case ProductType.SwitchController3Vdc:
                    // Eight digital inputs at data[2] to data[9].
                    setMultiIOControllerDataPoints(particleDataPoint, data);
                    break;

                case ProductType.CurrentLoopDevice:
                    // This helper has no catch, so a short array or a bad unit or metric code
                    // throws out of getDataPoint.
                    setCurrentLoopInputDataPoints(particleDataPoint, data);
                    break;

                case ProductType.WeatherStationController:
                    setWeatherStationDataPoints(particleDataPoint, data);
                    break;

                case ProductType.NutrientController008:
                case ProductType.NutrientController015:
                case ProductType.NutrientController025Stp:
                    // NutrientController025Stp shares this layout, while NutrientController025 and
                    // the other nutrient controllers below use setNutrientControllerDataPoints.
                    setNutrientController008DataPoints(particleDataPoint, data);
                    break;

                case ProductType.IrrigationController033:
                case ProductType.IrrigationController:
                case ProductType.IrrigationConsole:
                case ProductType.IrrigationController050:
                case ProductType.IrrigationController091:
                case ProductType.IrrigationController100:
                case ProductType.Controller025Stp:
                case ProductType.Controller025OuSp:
                case ProductType.OutdoorController:
                case ProductType.Controller025Stpo:
                    // All these product types read the same soil layout; the helper tells a plain
                    // record from an "SN" sub-record.
                    setIrrigationControllerDataPoints(particleDataPoint, data);
                    break;

                case ProductType.NutrientController:
                case ProductType.NutrientControllerSp:
                case ProductType.NutrientController033:
                case ProductType.NutrientController047:
                case ProductType.NutrientController025Sp:
                case ProductType.NutrientController025:
                    setNutrientControllerDataPoints(particleDataPoint, data);
                    break;

                case ProductType.NutrientModuleExisting:
                case ProductType.NutrientModule:
                    setNutrientModuleDataPoints(particleDataPoint, data);
                    break;

                case ProductType.BacnetGateway:
                    // Up to eight inputs, each carrying its own unit and metric codes.
                    setBacnetGatewayDataPoints(particleDataPoint, data);
                    break;

                case ProductType.AnalogOutputControllerSp:
                    // Up to 24 inputs whose codes are parsed with TryParse rather than Parse.
                    setAnalogDataPoints(particleDataPoint, data);
                    break;
            }

            return particleDataPoint;
        }

        /// <summary>
        /// Sets the raw ADC fields from the given indices, and passing -1 skips a field, as
        /// setNutrientControllerDataPoints does for Ph2Adc. ushort.TryParse leaves a field
        /// unchanged instead of throwing when the text is missing, non-numeric or outside 0 to
        /// 65535, so "70000" or "" leaves PhAdc as it was. An index past the end of the array still
        /// throws, and the callers' catch blocks absorb that.
        /// </summary>
        private static void setAdcValues(ParticleDataPoint particleDataPoint, string[] data, int phIndex, int ph2Index, int tdsIndex)
        {
            ushort tempU16;
            if (phIndex > -1 && ushort.TryParse(data[phIndex], out tempU16))
                particleDataPoint.PhAdc = tempU16;
            if (ph2Index > -1 && ushort.TryParse(data[ph2Index], out tempU16))
                particleDataPoint.Ph2Adc = tempU16;
            if (tdsIndex > -1 && ushort.TryParse(data[tdsIndex], out tempU16))
                particleDataPoint.TdsAdc = tempU16;
        }

        /// <summary>
        /// Four triples of value, unit code and metric code at data[2] to data[13]. Input n reads
        /// its value at 3n - 1 and its codes at 3n and 3n + 1, so input 2 reads data[5], data[6]
        /// and data[7].
        /// </summary>
        private void setCurrentLoopInputDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            // Each helper parses data[1] itself to get the DateTime stamped on every reading it
            // builds.
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            // int.Parse on the codes runs before createDataPoint is called, so an empty unit or
            // metric code throws even when the value is empty and the reading would have been
            // null. The int-to-enum cast accepts any number, whether or not it is a defined
            // member.
            particleDataPoint.CurrentLoopInput1 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[3]), (DataPointMetric)int.Parse(data[4]), data[2]);
            particleDataPoint.CurrentLoopInput2 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[6]), (DataPointMetric)int.Parse(data[7]), data[5]);
            particleDataPoint.CurrentLoopInput3 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[9]), (DataPointMetric)int.Parse(data[10]), data[8]);
            particleDataPoint.CurrentLoopInput4 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[12]), (DataPointMetric)int.Parse(data[13]), data[11]);
        }

        /// <summary>
        /// Eight triples in the same value, unit, metric order as setCurrentLoopInputDataPoints,
        /// reaching data[25]; the catch keeps whichever inputs were built before the first failure.
        /// </summary>
        private void setBacnetGatewayDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            try
            {
                particleDataPoint.BacnetInput1 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[3]), (DataPointMetric)int.Parse(data[4]), data[2]);
                particleDataPoint.BacnetInput2 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[6]), (DataPointMetric)int.Parse(data[7]), data[5]);
                particleDataPoint.BacnetInput3 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[9]), (DataPointMetric)int.Parse(data[10]), data[8]);
                particleDataPoint.BacnetInput4 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[12]), (DataPointMetric)int.Parse(data[13]), data[11]);

                particleDataPoint.BacnetInput5 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[15]), (DataPointMetric)int.Parse(data[16]), data[14]);
                particleDataPoint.BacnetInput6 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[18]), (DataPointMetric)int.Parse(data[19]), data[17]);
                particleDataPoint.BacnetInput7 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[21]), (DataPointMetric)int.Parse(data[22]), data[20]);
                particleDataPoint.BacnetInput8 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[24]), (DataPointMetric)int.Parse(data[25]), data[23]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Twenty-four triples from data[2] to data[73], read through the string overload of
        /// createDataPoint, so empty or non-integer codes give a null input instead of an
        /// exception. A value that decimal.Parse rejects still throws, and the catch then leaves
        /// that input and all later ones unset. A 40-item array fills AnalogInput1 to AnalogInput12
        /// and fails at data[40] while building AnalogInput13.
        /// </summary>
        private void setAnalogDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            try
            {
                particleDataPoint.AnalogInput1 = createDataPoint(timestamp, data[3], data[4], data[2]);
                particleDataPoint.AnalogInput2 = createDataPoint(timestamp, data[6], data[7], data[5]);
                particleDataPoint.AnalogInput3 = createDataPoint(timestamp, data[9], data[10], data[8]);
                particleDataPoint.AnalogInput4 = createDataPoint(timestamp, data[12], data[13], data[11]);

                particleDataPoint.AnalogInput5 = createDataPoint(timestamp, data[15], data[16], data[14]);
                particleDataPoint.AnalogInput6 = createDataPoint(timestamp, data[18], data[19], data[17]);
                particleDataPoint.AnalogInput7 = createDataPoint(timestamp, data[21], data[22], data[20]);
                particleDataPoint.AnalogInput8 = createDataPoint(timestamp, data[24], data[25], data[23]);

                particleDataPoint.AnalogInput9 = createDataPoint(timestamp, data[27], data[28], data[26]);
                particleDataPoint.AnalogInput10 = createDataPoint(timestamp, data[30], data[31], data[29]);
                particleDataPoint.AnalogInput11 = createDataPoint(timestamp, data[33], data[34], data[32]);
                particleDataPoint.AnalogInput12 = createDataPoint(timestamp, data[36], data[37], data[35]);

                particleDataPoint.AnalogInput13 = createDataPoint(timestamp, data[39], data[40], data[38]);
                particleDataPoint.AnalogInput14 = createDataPoint(timestamp, data[42], data[43], data[41]);
                particleDataPoint.AnalogInput15 = createDataPoint(timestamp, data[45], data[46], data[44]);
                particleDataPoint.AnalogInput16 = createDataPoint(timestamp, data[48], data[49], data[47]);

                particleDataPoint.AnalogInput17 = createDataPoint(timestamp, data[51], data[52], data[50]);
                particleDataPoint.AnalogInput18 = createDataPoint(timestamp, data[54], data[55], data[53]);
                particleDataPoint.AnalogInput19 = createDataPoint(timestamp, data[57], data[58], data[56]);
                particleDataPoint.AnalogInput20 = createDataPoint(timestamp, data[60], data[61], data[59]);

                particleDataPoint.AnalogInput21 = createDataPoint(timestamp, data[63], data[64], data[62]);
                particleDataPoint.AnalogInput22 = createDataPoint(timestamp, data[66], data[67], data[65]);
                particleDataPoint.AnalogInput23 = createDataPoint(timestamp, data[69], data[70], data[68]);
                particleDataPoint.AnalogInput24 = createDataPoint(timestamp, data[72], data[73], data[71]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Seven readings at data[2] to data[8] with units and metrics fixed in code: two ambient
        /// temperatures, humidity, vapour pressure deficit, CO2, light level and battery level. A
        /// value that decimal.Parse rejects stops the rest, so a bad data[4] leaves AmbientHumidity
        /// and every later reading unset while both temperatures stay set.
        /// </summary>
        private void setEnvironmentLightingCanopyDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            try
            {
                particleDataPoint.AmbientTemp = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[2]);
                particleDataPoint.AmbientTemp2 = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[3]);
                particleDataPoint.AmbientHumidity = createDataPoint(timestamp, UnitOfMeasure.Percentage, DataPointMetric.AmbientHumidity, data[4]);
                particleDataPoint.VaporPressureDeficit = createDataPoint(timestamp, UnitOfMeasure.PartsPerBillion, DataPointMetric.VaporPressureDeficit, data[5]);
                particleDataPoint.Co2 = createDataPoint(timestamp, UnitOfMeasure.Ppm, DataPointMetric.Co2, data[6]);
                particleDataPoint.LightLevel = createDataPoint(timestamp, UnitOfMeasure.Lux, DataPointMetric.LightLevel, data[7]);
                particleDataPoint.BatteryLevel = createDataPoint(timestamp, UnitOfMeasure.Volts, DataPointMetric.BatteryLevel, data[8]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Eight digital input states at data[2] to data[9], each parsed as a decimal through
        /// createDataPoint; an empty slot gives a null input and does not stop the others.
        /// </summary>
        private void setMultiIOControllerDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            try
            {
                particleDataPoint.Input1 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[2]);
                particleDataPoint.Input2 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[3]);
                particleDataPoint.Input3 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[4]);
                particleDataPoint.Input4 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[5]);
                particleDataPoint.Input5 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[6]);
                particleDataPoint.Input6 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[7]);
                particleDataPoint.Input7 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[8]);
                particleDataPoint.Input8 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[9]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Eight weather readings at data[2] to data[9] with fixed units. There is no catch here,
        /// so an array shorter than ten items or an unparseable value throws out of getDataPoint.
        /// </summary>
        private void setWeatherStationDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            particleDataPoint.OutsideTemp = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[2]);
            particleDataPoint.OutsideHumidity = createDataPoint(timestamp, UnitOfMeasure.Percentage, DataPointMetric.AmbientHumidity, data[3]);
            particleDataPoint.OutsideVaporPressure = createDataPoint(timestamp, UnitOfMeasure.PartsPerBillion, DataPointMetric.OutsideVaporPressure, data[4]);
            particleDataPoint.OutsideAtmosphericPressure = createDataPoint(timestamp, UnitOfMeasure.PartsPerBillion, DataPointMetric.OutsideAtmosphericPressure, data[5]);
            particleDataPoint.WindDirection = createDataPoint(timestamp, UnitOfMeasure.Degrees, DataPointMetric.WindDirection, data[6]);
            particleDataPoint.WindSpeed = createDataPoint(timestamp, UnitOfMeasure.KmPerHr, DataPointMetric.WindSpeed, data[7]);
            particleDataPoint.Precipitation = createDataPoint(timestamp, UnitOfMeasure.MilliMetreHr, DataPointMetric.Precipitation, data[8]);
            particleDataPoint.Par = createDataPoint(timestamp, UnitOfMeasure.PPFD, DataPointMetric.Par, data[9]);
        }

        /// <summary>
        /// pH sits at 2 with its ADC at 3, the second pH at 4 with its ADC at 5, and TDS at 6 with
        /// its ADC at 7. Solution temperature follows at 8 and flow rate at 9, then two
        /// current-loop triples at 10 to 15, the float at 16 and two switches at 17 and 18.
        /// </summary>
        private void setNutrientModuleDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            try
            {
                particleDataPoint.Ph = createDataPoint(timestamp, UnitOfMeasure.Ph, DataPointMetric.Ph, data[2]);
                particleDataPoint.Ph2 = createDataPoint(timestamp, UnitOfMeasure.Ph, DataPointMetric.Ph, data[4]);
                particleDataPoint.Tds = createDataPoint(timestamp, UnitOfMeasure.Ppm, DataPointMetric.Tds, data[6]);
                // setAdcValues runs after Tds is built, so a value in data[2], data[4] or data[6]
                // that fails to parse skips the ADC fields as well.
                setAdcValues(particleDataPoint, data, 3, 5, 7);
                particleDataPoint.SolutionTemp = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[8]);
                particleDataPoint.FlowRate = createDataPoint(timestamp, UnitOfMeasure.LitrePerMin, DataPointMetric.FlowRate, data[9]);
                particleDataPoint.CurrentLoopInput1 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[11]), (DataPointMetric)int.Parse(data[12]), data[10]);
                particleDataPoint.CurrentLoopInput2 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[14]), (DataPointMetric)int.Parse(data[15]), data[13]);
                particleDataPoint.Float = createDataPoint(timestamp, UnitOfMeasure.Switch, DataPointMetric.Float, data[16]);
                particleDataPoint.Switch1 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[17]);
                particleDataPoint.Switch2 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[18]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses the same first ten positions as setNutrientModuleDataPoints, followed by five
        /// current-loop triples at data[10] to data[24].
        /// </summary>
        private void setNutrientController008DataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            try
            {
                particleDataPoint.Ph = createDataPoint(timestamp, UnitOfMeasure.Ph, DataPointMetric.Ph, data[2]);
                particleDataPoint.Ph2 = createDataPoint(timestamp, UnitOfMeasure.Ph, DataPointMetric.Ph, data[4]);
                particleDataPoint.Tds = createDataPoint(timestamp, UnitOfMeasure.Ppm, DataPointMetric.Tds, data[6]);
                particleDataPoint.SolutionTemp = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[8]);
                particleDataPoint.FlowRate = createDataPoint(timestamp, UnitOfMeasure.LitrePerMin, DataPointMetric.FlowRate, data[9]);
                // Here the ADC fields are set only after SolutionTemp and FlowRate, so a bad
                // data[8] or data[9] leaves them unset; in setNutrientModuleDataPoints they come
                // straight after Tds.
                setAdcValues(particleDataPoint, data, 3, 5, 7);
                particleDataPoint.CurrentLoopInput1 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[11]), (DataPointMetric)int.Parse(data[12]), data[10]);
                particleDataPoint.CurrentLoopInput2 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[14]), (DataPointMetric)int.Parse(data[15]), data[13]);
                particleDataPoint.CurrentLoopInput3 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[17]), (DataPointMetric)int.Parse(data[18]), data[16]);
                particleDataPoint.CurrentLoopInput4 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[20]), (DataPointMetric)int.Parse(data[21]), data[19]);
                particleDataPoint.CurrentLoopInput5 = createDataPoint(timestamp, (UnitOfMeasure)int.Parse(data[23]), (DataPointMetric)int.Parse(data[24]), data[22]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Two layouts share this helper. getDataPoint is reached only from processPipeDataPoints,
        /// which always splits "SN" records, so the "SN" branch sees only the seven-item arrays
        /// built there, and its exceptions are caught per record. Otherwise the helper reads four
        /// moisture, four EC and four temperature values from data[2] to data[13].
        /// </summary>
        private void setIrrigationControllerDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            if (data[2] == "SN")
            {
                // data[3] is the zero-padded module serial put there by processPipeDataPoints.
                particleDataPoint.SensorSerialNumber = data[3];
                particleDataPoint.SoilMoistureSerial = createDataPoint(timestamp, UnitOfMeasure.Percentage, DataPointMetric.SoilMoisture, data[4]);
                particleDataPoint.SoilEcSerial = createDataPoint(timestamp, UnitOfMeasure.MicroSiemens, DataPointMetric.SoilEc, data[5]);
                particleDataPoint.SoilTemperatureSerial = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[6]);
            }
            else
            {
                try
                {
                    // Sensors 1 to 4 share a stride: moisture n is at data[1 + n], EC n at data[5
                    // + n] and temperature n at data[9 + n], so sensor 3 reads data[4], data[8]
                    // and data[12].
                    particleDataPoint.SoilMoisture1 = createDataPoint(timestamp, UnitOfMeasure.Percentage, DataPointMetric.SoilMoisture, data[2]);
                    particleDataPoint.SoilMoisture2 = createDataPoint(timestamp, UnitOfMeasure.Percentage, DataPointMetric.SoilMoisture, data[3]);
                    particleDataPoint.SoilMoisture3 = createDataPoint(timestamp, UnitOfMeasure.Percentage, DataPointMetric.SoilMoisture, data[4]);
                    particleDataPoint.SoilMoisture4 = createDataPoint(timestamp, UnitOfMeasure.Percentage, DataPointMetric.SoilMoisture, data[5]);

                    particleDataPoint.SoilEc1 = createDataPoint(timestamp, UnitOfMeasure.MicroSiemens, DataPointMetric.SoilEc, data[6]);
                    particleDataPoint.SoilEc2 = createDataPoint(timestamp, UnitOfMeasure.MicroSiemens, DataPointMetric.SoilEc, data[7]);
                    particleDataPoint.SoilEc3 = createDataPoint(timestamp, UnitOfMeasure.MicroSiemens, DataPointMetric.SoilEc, data[8]);
                    particleDataPoint.SoilEc4 = createDataPoint(timestamp, UnitOfMeasure.MicroSiemens, DataPointMetric.SoilEc, data[9]);

                    particleDataPoint.SoilTemperature1 = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[10]);
                    particleDataPoint.SoilTemperature2 = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[11]);
                    particleDataPoint.SoilTemperature3 = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[12]);
                    particleDataPoint.SoilTemperature4 = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[13]);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Solution temperature is at 2, pH at 3 with its ADC at 4, and TDS at 5 with its ADC at 6.
        /// Dissolved oxygen follows at 7, the float at 8, three switches at 9 to 11 and flow rate
        /// at 12. There is no second pH, hence -1 for Ph2Adc.
        /// </summary>
        private void setNutrientControllerDataPoints(ParticleDataPoint particleDataPoint, string[] data)
        {
            var timestamp = DateTimeProvider.GetDateTimeFromUnix(uint.Parse(data[1]));

            try
            {
                particleDataPoint.SolutionTemp = createDataPoint(timestamp, UnitOfMeasure.Celsius, DataPointMetric.AmbientTemperature, data[2]);
                particleDataPoint.Ph = createDataPoint(timestamp, UnitOfMeasure.Ph, DataPointMetric.Ph, data[3]);
                particleDataPoint.Tds = createDataPoint(timestamp, UnitOfMeasure.Ppm, DataPointMetric.Tds, data[5]);
                setAdcValues(particleDataPoint, data, 4, -1, 6);
                particleDataPoint.DissolvedOxygen = createDataPoint(timestamp, UnitOfMeasure.Percentage, DataPointMetric.DissolvedOxygen, data[7]);
                particleDataPoint.Float = createDataPoint(timestamp, UnitOfMeasure.Switch, DataPointMetric.Float, data[8]);
                particleDataPoint.Switch1 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[9]);
                particleDataPoint.Switch2 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[10]);
                particleDataPoint.Switch3 = createDataPoint(timestamp, UnitOfMeasure.DigitalInputState, DataPointMetric.DigitalState, data[11]);
                particleDataPoint.FlowRate = createDataPoint(timestamp, UnitOfMeasure.LitrePerMin, DataPointMetric.FlowRate, data[12]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns null for a null or empty value, which is how a missing reading shows up on the
        /// ParticleDataPoint. Otherwise decimal.Parse uses the current culture and throws on text
        /// such as "n/a" or "   ". In callers that have a catch, that exception leaves the rest of
        /// their fields unset.
        /// </summary>
        private DataPoint createDataPoint(DateTime timestamp, UnitOfMeasure unitOfMeasure, DataPointMetric dataPointMetric, string value)
        {
            if (string.IsNullOrEmpty(value)) return null;

            var dataPoint = new DataPoint
            {
                Timestamp = timestamp,
                SensorId = Guid.Empty,
                Value = decimal.Parse(value),
                UnitOfMeasure = unitOfMeasure,
                Metric = dataPointMetric
            };

            return dataPoint;
        }

        /// <summary>
        /// Takes unit and metric as text, as setAnalogDataPoints receives them. If any of the three
        /// is null or empty, or a code is not an integer, it returns null rather than throwing, so
        /// unit "12" with metric "3" passes through as enum casts while unit "C" gives null. Only
        /// the value can still throw, inside the typed overload's decimal.Parse.
        /// </summary>
        private DataPoint createDataPoint(DateTime timestamp, string unitOfMeasure, string dataPointMetric, string value)
        {
            if (string.IsNullOrEmpty(unitOfMeasure) || string.IsNullOrEmpty(dataPointMetric) ||
                string.IsNullOrEmpty(value))
                return null;

            // The cast accepts any integer, defined enum member or not.
            if (int.TryParse(unitOfMeasure, out var uom) && int.TryParse(dataPointMetric, out var dp))
                return createDataPoint(timestamp, (UnitOfMeasure)uom, (DataPointMetric)dp, value);

            return null;
        }
    }
}
