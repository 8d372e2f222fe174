// The pages' one script, plain JavaScript: fills each <table data-api="controller/action?..."> from
// the application's Web API (api/{controller}/{action}/{id}) with the bearer token that the Login
// page stored, posts the forms marked data-post / data-login / data-sql, and drops the token on log off.
(function () {
    'use strict';

    function getToken() {
        return sessionStorage.getItem('token') || localStorage.getItem('token');
    }

    function parse(xhr) {
        try {
            return JSON.parse(xhr.responseText);
        } catch (e) {
            return xhr.responseText;
        }
    }

    function send(method, url, body, contentType, bearer, done) {
        var xhr = new XMLHttpRequest();
        xhr.open(method, url);
        if (bearer && getToken()) {
            xhr.setRequestHeader('Authorization', 'Bearer ' + getToken());
        }
        if (contentType) {
            xhr.setRequestHeader('Content-Type', contentType);
        }
        xhr.onload = function () { done(xhr.status, parse(xhr)); };
        xhr.onerror = function () { done(0, 'Network error'); };
        xhr.send(body);
    }

    function api(method, path, data, done) {
        send(method, '/api/' + path, data === undefined ? null : JSON.stringify(data),
            data === undefined ? null : 'application/json', true, done);
    }

    function message(data) {
        if (data && typeof data === 'object') {
            var details = data.ModelState ? ' ' + Object.keys(data.ModelState).map(function (key) {
                return [].concat(data.ModelState[key]).join(' ');
            }).join(' ') : '';
            return (data.ExceptionMessage || data.Message || data.error_description || JSON.stringify(data)) + details;
        }
        return String(data);
    }

    function text(value) {
        if (value === null || value === undefined) {
            return '';
        }
        if (Array.isArray(value)) {
            return value.length + ' item(s)';
        }
        return typeof value === 'object' ? JSON.stringify(value) : String(value);
    }

    function row(table, cells, tag) {
        var tr = table.insertRow(-1);
        cells.forEach(function (value) {
            var cell = document.createElement(tag || 'td');
            cell.textContent = text(value);
            tr.appendChild(cell);
        });
    }

    // Arrays, the results' Paged/Set lists, or one Entity shown as name/value rows.
    function fill(table, data, path) {
        while (table.rows.length) {
            table.deleteRow(0);
        }
        var item = data;
        if (item && !Array.isArray(item)) {
            item = item.Paged || item.Set || (item.Entity !== undefined ? item.Entity : item);
        }
        if (path && item) {
            item = item[path] || [];
        }
        var caption = table.createCaption();
        if (!Array.isArray(item)) {
            Object.keys(item || {}).forEach(function (key) { row(table, [key, item[key]]); });
            caption.textContent = item ? '' : 'Not found';
            return;
        }
        var columns = (data && data.Columns) || (item.length ? Object.keys(item[0]) : []);
        if (columns.length) {
            row(table, columns, 'th');
        }
        item.forEach(function (record) {
            row(table, columns.map(function (c) { return record[c]; }));
        });
        caption.textContent = item.length + ' record(s)' + (data.TotalCount !== undefined ? ' of ' + data.TotalCount : '');
    }

    // The API path of the table with the page's own query (search, filters, paging) added.
    function tablePath(table) {
        var parts = table.getAttribute('data-api').split('?');
        var query = new URLSearchParams(parts[1] || '');
        new URLSearchParams(location.search).forEach(function (value, key) {
            if (!query.has(key)) {
                query.set(key, value);
            }
        });
        var q = query.toString();
        return parts[0] + (q ? '?' + q : '');
    }

    function load(table) {
        table.createCaption().textContent = 'Loading...';
        api('GET', tablePath(table), undefined, function (status, data) {
            if (status === 200) {
                fill(table, data, table.getAttribute('data-path'));
            } else {
                table.createCaption().textContent = 'Error ' + status + ': ' + message(data);
            }
        });
    }

    function formBody(form) {
        return new URLSearchParams(new FormData(form)).toString();
    }

    function show(form, textValue) {
        var output = form.querySelector('output');
        if (output) {
            output.textContent = textValue;
        }
    }

    function reloadCaptcha(form) {
        var img = form.querySelector('img.captcha');
        if (img) {
            img.src = '/home/captcha?' + Date.now();
        }
    }

    // Login: a bearer token from /api/token (HTTPS only) for the API, then the form's cookie sign-in.
    function login(form) {
        var credentials = new URLSearchParams({
            grant_type: 'password',
            username: form.elements.UserName.value,
            password: form.elements.Password.value
        }).toString();
        send('POST', '/api/token', credentials, 'application/x-www-form-urlencoded', false, function (status, data) {
            var store = form.elements.RememberMe && form.elements.RememberMe.checked ? localStorage : sessionStorage;
            if (status === 200 && data.access_token) {
                store.setItem('token', data.access_token);
            } else {
                show(form, 'No API token (' + status + ': ' + message(data) + ')');
            }
            post(form);
        });
    }

    function post(form) {
        send('POST', form.action, formBody(form), 'application/x-www-form-urlencoded', false, function (status, data) {
            reloadCaptcha(form);
            if (status === 200) {
                var next = data && (data.RedirectUrl || data.ReturnUrl);
                show(form, next ? 'Done' : 'Sent');
                if (next) {
                    location.href = next;
                }
            } else {
                show(form, 'Error ' + status + ': ' + message(data));
            }
        });
    }

    function runSql(form) {
        api('POST', 'management/runsql', { sql: form.elements.sql.value }, function (status, data) {
            var table = document.getElementById(form.getAttribute('data-sql'));
            if (status === 200) {
                show(form, '');
                fill(table, data);
            } else {
                show(form, 'Error ' + status + ': ' + message(data));
            }
        });
    }

    document.addEventListener('DOMContentLoaded', function () {
        Array.prototype.forEach.call(document.querySelectorAll('table[data-api]'), load);
        document.addEventListener('submit', function (e) {
            var form = e.target;
            var handler = form.hasAttribute('data-login') ? login
                : form.hasAttribute('data-sql') ? runSql
                : form.hasAttribute('data-post') ? post : null;
            if (handler) {
                e.preventDefault();
                handler(form);
            }
        });
        var logoff = document.getElementById('logoff');
        if (logoff) {
            logoff.addEventListener('click', function () {
                sessionStorage.removeItem('token');
                localStorage.removeItem('token');
            });
        }
    });
})();
