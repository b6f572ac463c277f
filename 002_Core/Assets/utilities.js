// Helpers for node scripts. The app loads this once, after it has registered its own functions
// (getStateValue, setStateValue, getTagValue, setTagValue, getTagValueForNode, setTagValueForNode,
// log, alert, confirm, refresh, toast, getFormControlValue, getFormControlWithFocus, byteProcessor,
// scanBarcode, getNode, saveNode, activateVoucher).

function padLeft(value, length, fill) {
  var s = String(value);
  while (s.length < length) s = (fill || "0") + s;
  return s;
}

// "dd/MM/yyyy" of a Date.
function formatDate(date) {
  return padLeft(date.getDate(), 2) + "/" + padLeft(date.getMonth() + 1, 2) + "/" + date.getFullYear();
}

// "HH:mm" of a Date.
function formatTime(date) {
  return padLeft(date.getHours(), 2) + ":" + padLeft(date.getMinutes(), 2);
}

// A number with two decimals, e.g. 12.5 -> "12.50".
function formatPrice(value) {
  return Number(value).toFixed(2);
}

// True when the form control has a value.
function hasFormControlValue(controlID) {
  return getFormControlValue(controlID) !== "";
}

// Flips a state value between "1" and "" and returns the new value.
function toggleStateValue(key) {
  var value = getStateValue(key) === "1" ? "" : "1";
  setStateValue(key, value);
  return value;
}
